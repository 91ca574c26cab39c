using System;
using System.Collections.Generic;
using System.Linq;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.DefaultImpl;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.FileRepository;

namespace Veldario.Example.Host
{
    /// <summary>
    /// A working copy of one file of the in-memory store, taken at a revision; Commit stores it as a new revision.
    /// Entry ids are "folder" + separator + "name"; ids without a separator belong to the file itself.
    /// </summary>
    public class InMemoryFileRepositoryConnection : IFileRepositoryConnection
    {
        private static readonly char[] Separators = { '/', '\\' };
        private readonly InMemoryFileRepository repository;
        private InMemoryCommit head;
        private Dictionary<string, byte[]> working;

        public InMemoryFileRepositoryConnection(InMemoryFileRepository repository, string fileId, InMemoryCommit revision, bool readOnly)
        {
            this.repository = repository;
            FileId = fileId;
            ReadOnly = readOnly;
            Reset(revision);
        }

        public string FileId { get; }
        public bool ReadOnly { get; }
        public string Revision => head?.Id;
        public IFileRepositoryConfig Config => null;
        public bool HasChanges => Changes.Any();
        public IEnumerable<IFileRepositoryEntryChange> Changes => Diff(head, working);

        public static string FolderOf(string entryId)
        {
            var i = entryId.IndexOfAny(Separators);
            return i < 0 ? string.Empty : entryId.Substring(0, i);
        }

        public static string NameOf(string entryId) => entryId.Substring(entryId.IndexOfAny(Separators) + 1);

        private void Reset(InMemoryCommit revision)
        {
            head = revision;
            working = revision == null ? new Dictionary<string, byte[]>() : new Dictionary<string, byte[]>(revision.Entries.ToDictionary(x => x.Key, x => x.Value));
        }

        /// <summary>All entry ids when folderName is null, else the names of the entries in that folder.</summary>
        public IEnumerable<string> GetEntries(string folderName = null)
        {
            return folderName == null ? working.Keys.ToArray() : working.Keys.Where(x => FolderOf(x) == folderName).Select(NameOf).ToArray();
        }

        public IFileRepositoryEntry GetEntry(string entryId)
            => working.TryGetValue(entryId, out var bytes) ? new InMemoryFileRepositoryEntry(NameOf(entryId), bytes, head?.Timestamp ?? DateTime.UtcNow) : null;

        public IStreamSource GetEntryContent(string entryId, string entryVersionId = null)
        {
            if (working.TryGetValue(entryId, out var bytes) && (entryVersionId == null || InMemoryFileRepository.VersionIdOf(bytes) == entryVersionId))
                return new ByteArrayStreamSource(bytes);
            return entryVersionId == null ? null : repository.GetEntryContent(FileId, entryId, entryVersionId);
        }

        public string ComputeVersionId(IStreamSource bytes) => InMemoryFileRepository.VersionIdOf(bytes.GetBytes());

        public void CreateEntry(string entryId, IStreamSource content) => Write(entryId, content.GetBytes());

        public void UpdateEntry(string entryId, IStreamSource content) => Write(entryId, content.GetBytes());

        public void RemoveEntry(string entryId)
        {
            if (ReadOnly) throw new InvalidOperationException("Соединение только для чтения");
            working.Remove(entryId);
        }

        /// <summary>Stores the working copy as a new revision on top of the one it was taken at; nothing changed throws.</summary>
        public string Commit()
        {
            if (ReadOnly) throw new InvalidOperationException("Соединение только для чтения");
            if (!HasChanges) throw new EmptyCommitException("Нет изменений для фиксации в деле " + FileId);
            head = repository.AddCommit(FileId, head, working);
            return head.Id;
        }

        public FileRepositoryHistoryRecord GetHistory(string startRevision = null) => InMemoryFileRepository.HistoryOf(repository.Find(FileId, startRevision ?? Revision));

        public FileRepositoryHistoryRecord GetRevisionInfo(string revisionId) => InMemoryFileRepository.HistoryOf(repository.Find(FileId, revisionId));

        /// <summary>Changes that lead from oldRevision (null: an empty file) to newRevision; the entries left as they were are listed as Unmodified.</summary>
        public IEnumerable<IFileRepositoryEntryChange> GetChanges(string newRevision, string oldRevision)
        {
            var older = oldRevision == null ? null : repository.Find(FileId, oldRevision);
            return Diff(older, repository.Find(FileId, newRevision).Entries.ToDictionary(x => x.Key, x => x.Value), true);
        }

        public IEnumerable<IFileRepositoryEntryChange> GetEntriesAtRevision(string newRevision)
            => repository.Find(FileId, newRevision).Entries.Select(x => (IFileRepositoryEntryChange)new EntryChange { Change = FileRepositoryEntryChange.Unmodified, EntryId = x.Key, VersionId = InMemoryFileRepository.VersionIdOf(x.Value) }).ToArray();

        public void Checkout(string commitId) => Reset(repository.Find(FileId, commitId));

        /// <summary>The working copy takes the entries of commitId; the revision (the head) stays where it was.</summary>
        public void CheckoutIndex(string commitId)
        {
            var keep = head;
            Reset(repository.Find(FileId, commitId));
            head = keep;
        }

        public bool CompareCommits(string objectIdA, string objectIdB) => objectIdA == objectIdB;

        public void Pull() => Pull(InMemoryFileRepository.Origin);

        public void Push() => Push(InMemoryFileRepository.Origin);

        /// <summary>The working copy moves to the remote's newest revision of the file.</summary>
        public void Pull(string remoteName)
        {
            var pulled = repository.PullFrom(remoteName, FileId, head);
            if (pulled != head) Reset(pulled);
        }

        public void Push(string remoteName) => repository.PushTo(remoteName, FileId, head);

        public string GetRemoteNameByInstanceId(string instanceId) => repository.RemoteNameByInstanceId(instanceId);

        public string GetRemoteNameByUrl(Uri url) => null;

        public string GetRemoteRevisionByInstanceId(string instanceId) => null;

        /// <summary>The entry's history from the head: a record per commit that changed it (VersionId null where it was deleted), its parent the next older one.</summary>
        public IEnumerable<IEntryHistoryRecord> GetEntryHistory(string entryId) => EntryHistory(head, entryId);

        public void Dispose()
        {
        }

        private void Write(string entryId, byte[] bytes)
        {
            if (ReadOnly) throw new InvalidOperationException("Соединение только для чтения");
            working[entryId] = bytes;
        }

        /// <summary>The newest commit from commit down that changed the entry, as a record over the older ones; none when no commit did.</summary>
        private static IEntryHistoryRecord[] EntryHistory(InMemoryCommit commit, string entryId)
        {
            for (; commit != null; commit = commit.Parent)
                if (VersionOf(commit, entryId) != VersionOf(commit.Parent, entryId))
                    return new IEntryHistoryRecord[] { new EntryHistoryRecord(new FileRepositoryHistoryRecord(commit.Id, commit.Author, commit.Timestamp)) { VersionId = VersionOf(commit, entryId), Parents = EntryHistory(commit.Parent, entryId) } };
            return new IEntryHistoryRecord[0];
        }

        private static string VersionOf(InMemoryCommit commit, string entryId)
            => commit != null && commit.Entries.TryGetValue(entryId, out var bytes) ? InMemoryFileRepository.VersionIdOf(bytes) : null;

        private static IEnumerable<IFileRepositoryEntryChange> Diff(InMemoryCommit older, IDictionary<string, byte[]> newer, bool unmodified = false)
        {
            var before = older?.Entries ?? new Dictionary<string, byte[]>();
            var result = new List<IFileRepositoryEntryChange>();
            foreach (var entry in newer)
            {
                var version = InMemoryFileRepository.VersionIdOf(entry.Value);
                if (!before.TryGetValue(entry.Key, out var old))
                    result.Add(new EntryChange { Change = FileRepositoryEntryChange.Created, EntryId = entry.Key, VersionId = version });
                else if (InMemoryFileRepository.VersionIdOf(old) != version)
                    result.Add(new EntryChange { Change = FileRepositoryEntryChange.Updated, EntryId = entry.Key, VersionId = version });
                else if (unmodified)
                    result.Add(new EntryChange { Change = FileRepositoryEntryChange.Unmodified, EntryId = entry.Key, VersionId = version });
            }
            foreach (var entry in before.Where(x => !newer.ContainsKey(x.Key)))
                result.Add(new EntryChange { Change = FileRepositoryEntryChange.Deleted, EntryId = entry.Key, VersionId = null });
            return result;
        }
    }
}
