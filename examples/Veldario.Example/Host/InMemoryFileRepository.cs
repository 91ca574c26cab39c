using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.Entities;
using File = Veldario.SoltaVel.Modules.Api.Entities.File;

namespace Veldario.Example.Host
{
    /// <summary>
    /// In-memory version of the caller's versioned file store: per file a chain of commits, each holding all entries.
    /// It has no remotes, locks or archive form: push and pull find no server, clone, export, import and entry
    /// history are not supported.
    /// </summary>
    public class InMemoryFileRepository : IFileRepository
    {
        private readonly ConcurrentDictionary<string, List<InMemoryCommit>> files = new ConcurrentDictionary<string, List<InMemoryCommit>>();
        private readonly ICurrentUserProvider currentUserProvider;

        public InMemoryFileRepository(ICurrentUserProvider currentUserProvider)
        {
            this.currentUserProvider = currentUserProvider;
        }

        public string RootPath => "memory";

        public static string VersionIdOf(byte[] bytes)
        {
            using (var sha = SHA1.Create())
                return string.Concat(sha.ComputeHash(bytes).Select(b => b.ToString("x2")));
        }

        internal List<InMemoryCommit> Commits(string fileId)
        {
            if (!files.TryGetValue(fileId, out var commits)) throw new DirectoryNotFoundException("Нет дела " + fileId);
            return commits;
        }

        internal InMemoryCommit Find(string fileId, string revision)
        {
            var commits = Commits(fileId);
            lock (commits)
                return revision == null ? commits.LastOrDefault() : commits.First(x => x.Id == revision);
        }

        internal InMemoryCommit AddCommit(string fileId, InMemoryCommit parent, IDictionary<string, byte[]> entries)
        {
            var commits = Commits(fileId);
            var author = currentUserProvider.CurrentUser?.RecId;
            var stamp = DateTime.UtcNow;
            var id = VersionIdOf(System.Text.Encoding.UTF8.GetBytes(fileId + parent?.Id + stamp.Ticks + string.Join(";", entries.OrderBy(x => x.Key).Select(x => x.Key + "=" + VersionIdOf(x.Value)))));
            var commit = new InMemoryCommit(id, parent, author, stamp, entries);
            lock (commits) commits.Add(commit);
            return commit;
        }

        internal static FileRepositoryHistoryRecord HistoryOf(InMemoryCommit commit)
        {
            var record = new FileRepositoryHistoryRecord(commit.Id, commit.Author, commit.Timestamp);
            if (commit.Parent != null) record.Parents = new[] { HistoryOf(commit.Parent) };
            return record;
        }

        public FileRepositoryHistoryRecord GetHistory(string fileId, string startFromRevision) => HistoryOf(Find(fileId, startFromRevision));

        public IFileRepositoryConnection Connect(string fileId, TimeSpan? timeout = null, bool readOnly = false) => Connect(fileId, null, timeout, readOnly);

        public IFileRepositoryConnection Connect(string fileRecId, string commitId, TimeSpan? timeout = default(TimeSpan?), bool readOnly = false)
            => new InMemoryFileRepositoryConnection(this, fileRecId, Find(fileRecId, commitId), readOnly);

        /// <summary>Lock statistics: this store keeps no locks, so there is none.</summary>
        public IDictionary<string, IFileRepositoryInfo> GetStatistic() => new Dictionary<string, IFileRepositoryInfo>();

        public void Clone(string fileId, string instanceId) => throw new NotSupportedException("The in-memory store has no remotes to clone from.");

        public void CreateFile(string generateFileId)
        {
            if (!files.TryAdd(generateFileId, new List<InMemoryCommit>())) throw new ArgumentException("Дело уже есть: " + generateFileId);
        }

        public bool ExistFile(string generateFileId) => files.ContainsKey(generateFileId);

        public void DeleteFiles(IEnumerable<File> deleted)
        {
            foreach (var file in deleted) DeleteFile(file.RecID);
        }

        public void DeleteFile(string generateFileId) => files.TryRemove(generateFileId, out _);

        /// <summary>The entries of one folder at the newest revision, named without the folder.</summary>
        public IEnumerable<IFileRepositoryEntry> GetEntries(string recId, string name)
        {
            var head = Find(recId, null);
            if (head == null) return new IFileRepositoryEntry[0];
            return head.Entries.Where(x => InMemoryFileRepositoryConnection.FolderOf(x.Key) == name)
                .Select(x => new InMemoryFileRepositoryEntry(InMemoryFileRepositoryConnection.NameOf(x.Key), x.Value, head.Timestamp)).ToArray();
        }

        /// <summary>The content of an entry in the given version (its SHA-1), or at the newest revision when null.</summary>
        public IStreamSource GetEntryContent(string fileId, string fullEntryId, string entryRevisionId)
        {
            var commits = Commits(fileId);
            lock (commits)
                foreach (var commit in Enumerable.Reverse(commits))
                    if (commit.Entries.TryGetValue(fullEntryId, out var bytes) && (entryRevisionId == null || VersionIdOf(bytes) == entryRevisionId))
                        return new ByteArrayStreamSource(bytes);
            return null;
        }

        public string GetFileVersion(string fileId) => Find(fileId, null)?.Id;

        public void Export(string fileId, Stream outputStream) => throw new NotSupportedException("The in-memory store has no archive form.");

        public void Import(Stream inputStream) => throw new NotSupportedException("The in-memory store has no archive form.");

        public void SanityCheck(string fileId) => Commits(fileId);

        public bool HasRevision(string fileId, string entryRevisionId)
        {
            var commits = Commits(fileId);
            lock (commits) return commits.Any(x => x.Id == entryRevisionId);
        }
    }
}
