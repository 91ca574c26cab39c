/*
 * A disposable session on one file's repository. Through it, entries are listed, read, created,
 * updated and removed, and HasChanges, Changes and Revision describe its state. Commit returns a
 * string, and Pull and Push work against the default remote or a named one, whose name can be
 * looked up by instance id or URL. Checkout and CheckoutIndex take a commit id, and the history,
 * change and revision queries compare or list revisions.
 */
using System;
using System.Collections.Generic;
using Veldario.SoltaVel.Modules.Api.FileRepository;
namespace Veldario.SoltaVel.Modules.Api
{
    public interface IFileRepositoryConnection : IDisposable
    {
        string FileId { get; }
        bool ReadOnly { get; }
        IEnumerable<string> GetEntries(string folderName = null);
        IFileRepositoryEntry GetEntry(string entryId);
        IStreamSource GetEntryContent(string entryId, string entryVersionId = null);
        string ComputeVersionId(IStreamSource bytes);

        void CreateEntry(string entryId, IStreamSource content);
        void UpdateEntry(string entryId, IStreamSource content);
        void RemoveEntry(string entryId);
        
        bool HasChanges { get; }

        FileRepositoryHistoryRecord GetHistory(string startRevision = null);
        IEnumerable<IFileRepositoryEntryChange> Changes { get; }
        string Revision { get; }
        IFileRepositoryConfig Config { get; }

        string Commit();
        void Pull();
        void Push();
        void Pull(string remoteName);
        void Push(string remoteName);
        void Checkout(string commitId);
        void CheckoutIndex(string commitId);
        string GetRemoteNameByInstanceId(string instanceId);
        string GetRemoteNameByUrl(Uri url);
        string GetRemoteRevisionByInstanceId(string instanceId);
        bool CompareCommits(string objectIdA, string objectIdB);

        /// <summary>
        /// The newer revision comes first, then the older one.
        /// </summary>
        IEnumerable<IFileRepositoryEntryChange> GetChanges(string newRevision, string oldRevision);
        IEnumerable<IFileRepositoryEntryChange> GetEntriesAtRevision(string newRevision);
        FileRepositoryHistoryRecord GetRevisionInfo(string revisionId);

        IEnumerable<IEntryHistoryRecord> GetEntryHistory(string entryId);
    }
}
