using System.Collections.Generic;
using System.IO;
using System.Linq;
using Veldario.SoltaVel.Modules.Api.Merge;

namespace Veldario.Example.Host
{
    /// <summary>
    /// In-memory version of a file conflict the store meets while merging three revisions of a file: an entry that
    /// branch (local) and remote changed in different ways. Taking a merged stream or the remote side, or making
    /// conflict copies beside the entry, writes into the merged entries.
    /// </summary>
    public class InMemoryMergeConflict : IMergeConflict
    {
        private static readonly char[] Separators = { '/', '\\' };
        private readonly byte[] origin, local, remote;
        private readonly IDictionary<string, byte[]> merged;

        private InMemoryMergeConflict(string fullName, byte[] origin, byte[] local, byte[] remote, IDictionary<string, byte[]> merged)
        {
            FullName = fullName;
            this.origin = origin;
            this.local = local;
            this.remote = remote;
            this.merged = merged;
        }

        public string Name => FullName.Substring(FullName.LastIndexOfAny(Separators) + 1);
        public string FullName { get; }

        public Stream OpenLocalStream() => Open(local);
        public Stream OpenOriginStream() => Open(origin);
        public Stream OpenRemoteStream() => Open(remote);

        public void TakeMerged(Stream stream)
        {
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                merged[FullName] = copy.ToArray();
            }
        }

        public void TakeRemote() => Take(FullName, remote);

        public void CreateConflictCopy(string localName, string remoteName)
        {
            var folder = FullName.Substring(0, FullName.Length - Name.Length);
            merged.Remove(FullName);
            Take(folder + localName, local);
            Take(folder + remoteName, remote);
        }

        /// <summary>
        /// Merges the entries of three revisions into merged: an entry changed on one side only (or alike on both)
        /// takes that change; the entries changed differently on both sides come back as conflicts.
        /// </summary>
        public static IList<IMergeConflict> Merge(InMemoryFileRepository repository, string fileId, string origin, string branch, string remote, IDictionary<string, byte[]> merged)
            => Merge(merged, repository.Find(fileId, origin), repository.Find(fileId, branch), repository.Find(fileId, remote));

        /// <summary>The same for three commits (origin, branch, remote).</summary>
        public static IList<IMergeConflict> Merge(IDictionary<string, byte[]> merged, params InMemoryCommit[] commits)
        {
            var sides = commits.Select(x => x.Entries).ToArray();
            var conflicts = new List<IMergeConflict>();
            foreach (var id in sides.SelectMany(x => x.Keys).Distinct())
            {
                var bytes = sides.Select(x => x.TryGetValue(id, out var b) ? b : null).ToArray();
                var conflict = new InMemoryMergeConflict(id, bytes[0], bytes[1], bytes[2], merged);
                if (Same(bytes[1], bytes[0])) conflict.Take(id, bytes[2]);
                else if (Same(bytes[2], bytes[0]) || Same(bytes[1], bytes[2])) conflict.Take(id, bytes[1]);
                else conflicts.Add(conflict);
            }
            return conflicts;
        }

        private static bool Same(byte[] a, byte[] b) => a == null ? b == null : b != null && a.SequenceEqual(b);

        private static Stream Open(byte[] bytes) => bytes == null ? null : new MemoryStream(bytes, false);

        private void Take(string id, byte[] bytes)
        {
            if (bytes == null) merged.Remove(id);
            else merged[id] = bytes;
        }
    }
}
