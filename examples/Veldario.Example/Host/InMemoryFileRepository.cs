using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.DefaultImpl;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Exceptions;
using File = Veldario.SoltaVel.Modules.Api.Entities.File;

namespace Veldario.Example.Host
{
    /// <summary>
    /// In-memory version of the caller's versioned file store: per file a chain of commits, each holding all entries.
    /// Other stores are its remotes (AddRemote): push sends the commits a remote lacks, pull fast-forwards to the remote's.
    /// It has no locks or archive form: clone, export and import are not supported.
    /// </summary>
    public class InMemoryFileRepository : IFileRepository
    {
        private readonly ConcurrentDictionary<string, List<InMemoryCommit>> files = new ConcurrentDictionary<string, List<InMemoryCommit>>();
        private readonly ICurrentUserProvider currentUserProvider;
        private readonly ConcurrentDictionary<string, (string InstanceId, InMemoryFileRepository Store)> remotes = new ConcurrentDictionary<string, (string, InMemoryFileRepository)>();

        /// <summary>The remote that Push and Pull without a name use: the server the files come from.</summary>
        public const string Origin = "origin";

        public InMemoryFileRepository(ICurrentUserProvider currentUserProvider)
        {
            this.currentUserProvider = currentUserProvider;
        }

        public string RootPath => "memory";

        public static string VersionIdOf(byte[] bytes) => string.Concat(Utils.MD5(bytes).Select(b => b.ToString("x2")));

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

        /// <summary>Makes another store, served by the given instance, reachable from this one under a remote name.</summary>
        public void AddRemote(string name, string instanceId, InMemoryFileRepository store) => remotes[name] = (instanceId, store);

        internal string RemoteNameByInstanceId(string instanceId) => remotes.Where(x => x.Value.InstanceId == instanceId).Select(x => x.Key).FirstOrDefault();

        private InMemoryFileRepository Remote(string name)
        {
            if (name == null || !remotes.TryGetValue(name, out var remote)) throw new ServerNotFoundException("Нет удалённого сервера " + name);
            return remote.Store;
        }

        private static IEnumerable<InMemoryCommit> Chain(InMemoryCommit head)
        {
            for (var commit = head; commit != null; commit = commit.Parent) yield return commit;
        }

        /// <summary>Adds the commits of head's chain that commits lacks, oldest first; the caller holds the lock.</summary>
        private static void AddMissing(List<InMemoryCommit> commits, InMemoryCommit head)
            => commits.AddRange(Chain(head).TakeWhile(c => commits.All(x => x.Id != c.Id)).Reverse().ToArray());

        /// <summary>Sends the remote the commits up to head that it lacks; a remote holding a revision head does not descend from must be pulled first.</summary>
        internal void PushTo(string remoteName, string fileId, InMemoryCommit head)
        {
            var theirs = Remote(remoteName).files.GetOrAdd(fileId, _ => new List<InMemoryCommit>());
            lock (theirs)
            {
                var theirHead = theirs.LastOrDefault();
                if (theirHead != null && Chain(head).All(x => x.Id != theirHead.Id)) throw new NeedPullException("Сервер " + remoteName + " содержит изменения дела " + fileId + ", которых нет здесь");
                AddMissing(theirs, head);
            }
        }

        /// <summary>Takes the remote's commits of the file and gives the newest revision; histories that went apart are not merged here.</summary>
        internal InMemoryCommit PullFrom(string remoteName, string fileId, InMemoryCommit head)
        {
            var theirHead = Remote(remoteName).Find(fileId, null);
            if (theirHead == null || Chain(head).Any(x => x.Id == theirHead.Id)) return head;
            if (head != null && Chain(theirHead).All(x => x.Id != head.Id)) throw new NotSupportedException("The in-memory store does not merge revisions that went apart.");
            var ours = Commits(fileId);
            lock (ours) AddMissing(ours, theirHead);
            return theirHead;
        }

        public FileRepositoryHistoryRecord GetHistory(string fileId, string startFromRevision) => HistoryOf(Find(fileId, startFromRevision));

        public IFileRepositoryConnection Connect(string fileId, TimeSpan? timeout = null, bool readOnly = false) => Connect(fileId, null, timeout, readOnly);

        public IFileRepositoryConnection Connect(string fileRecId, string commitId, TimeSpan? timeout = default(TimeSpan?), bool readOnly = false)
            => new InMemoryFileRepositoryConnection(this, fileRecId, Find(fileRecId, commitId), readOnly);

        /// <summary>Lock statistics: this store keeps no locks, so there is none.</summary>
        public IDictionary<string, IFileRepositoryInfo> GetStatistic() => new Dictionary<string, IFileRepositoryInfo>();

        public void Clone(string fileId, string instanceId) => throw new NotSupportedException("The in-memory store has no remotes to clone from.");

        public void CreateFile(string fileId)
        {
            if (!files.TryAdd(fileId, new List<InMemoryCommit>())) throw new ArgumentException("Дело уже есть: " + fileId);
        }

        public bool ExistFile(string fileId) => files.ContainsKey(fileId);

        public void DeleteFiles(IEnumerable<File> deleted)
        {
            foreach (var file in deleted) DeleteFile(file.RecID);
        }

        public void DeleteFile(string fileId) => files.TryRemove(fileId, out _);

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
