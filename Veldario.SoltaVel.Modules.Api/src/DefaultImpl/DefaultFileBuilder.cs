/*
 * Keeps a stored File entity and its versioned repository in step in both directions. On write,
 * BuildRepo turns the file's common info and each folder's modified items into repository entries,
 * each paired with a signature entry under the signature folder, and the caller commits and
 * records the new revision on the file. On read, update notifications are queued as one-time jobs,
 * and each job rebuilds the file from the changes since its stored revision, saves it, reindexes
 * its tasks and notifies subscribers. Merge conflicts are settled per entry or, for merge trees,
 * handed to a visitor.
 */
namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;

    using Autofac;

    using Veldario.AttributeSource.Json;
    using Veldario.SoltaVel.Api.Merge;
    using Veldario.SoltaVel.Modules.Api.Entities;
    using Veldario.SoltaVel.Modules.Api.Entities.Components;
    using Veldario.SoltaVel.Modules.Api.Entities.Folders;
    using Veldario.SoltaVel.Modules.Api.Jobs;
    using Veldario.SoltaVel.Modules.Api.Merge;
    using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;
    using Veldario.SoltaVel.Modules.Api.Modules;
    using Veldario.SoltaVel.Modules.Api.Search;
    using File = Veldario.SoltaVel.Modules.Api.Entities.File;

    using Newtonsoft.Json;

    using NLog;

    public class DefaultFileBuilder :
        IFileBuilder,
        IFileRepositoryFileUpdateSubscriber,
        IMergeConflictResolver, IOneTimeJobPerformer
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly IApplication application;
        private readonly ISignCryptography cryptography;
        /// <summary>
        /// Builds an empty File for entries not yet in the entity store; BuildFile always passes
        /// ExistingMarker.Instance.
        /// </summary>
        private readonly Func<ExistingMarker, File> fileFactory;
        /// <summary>
        /// Entity store that BuildFile reads from and OnFileChangedImpl writes the rebuilt file
        /// back to.
        /// </summary>
        private readonly IRepository<File> fileRepo;
        /// <summary>
        /// Repository that BuildFile connects to when rebuilding; CreateRepositoryByFile instead
        /// works on the repository passed to it.
        /// </summary>
        private readonly IFileRepository gitFileRepository;
        private readonly Func<IIndexDocument<ComponentElementViewModelBase, TaskSearchDocument>> indexDocumentFactory;
        private readonly IFileFolderCollection folderCollection;
        private readonly ICurrentUserProvider currentUserProvider;
        private readonly IConflictResolver<FileCommonInfo> jsonConflictResolver;
        private readonly IConflictResolver<Attachment> attachmentResolver;
        private readonly IOneTimeJobRepository oneTimeJobRepository;
        private readonly IEnumerable<IFileUpdateSubscriber> fileUpdateSubscribers;
        /// <summary>
        /// Prefix for signature entries: each entry X gets a companion entry at signature/X, and
        /// BuildFile drops every change under this prefix.
        /// </summary>
        string signatureFolder = "signature" + Path.DirectorySeparatorChar;
        /// <summary>
        /// Optional; when null, CreateRepositoryByFile skips creating a working folder.
        /// </summary>
        private readonly IWorkingFolder workingFolder;

        public DefaultFileBuilder(IRepository<File> fileRepo, IFileRepository gitFileRepository, ISignCryptography cryptography, IApplication application, Func<ExistingMarker, File> fileFactory, Func<IIndexDocument<ComponentElementViewModelBase, TaskSearchDocument>> indexDocumentFactory, IFileFolderCollection folderCollection, ICurrentUserProvider currentUserProvider, IConflictResolver<FileCommonInfo> jsonConflictResolver, IConflictResolver<Attachment> attachmentResolver, IOneTimeJobRepository oneTimeJobRepository, IEnumerable<IFileUpdateSubscriber> fileUpdateSubscribers, IWorkingFolder workingFolder = null)
        {
            this.workingFolder = workingFolder;
            this.fileRepo = fileRepo;
            this.cryptography = cryptography;
            this.application = application;
            this.fileFactory = fileFactory;
            this.indexDocumentFactory = indexDocumentFactory;
            this.folderCollection = folderCollection;
            this.currentUserProvider = currentUserProvider;
            this.jsonConflictResolver = jsonConflictResolver;
            this.attachmentResolver = attachmentResolver;
            this.oneTimeJobRepository = oneTimeJobRepository;
            this.fileUpdateSubscribers = fileUpdateSubscribers;
            this.gitFileRepository = gitFileRepository;
        }

        #region Implementation of IModule

        public double Priority { get { return 100; } }

        #endregion
        #region Implementation of IFileBuilder

        /// <summary>
        /// Throws before connecting if an entry for the file's RecID already exists, so an existing
        /// repository is never overwritten; the connection is disposed even when building or
        /// committing fails.
        /// </summary>
        public void CreateRepositoryByFile(IFileRepository fileRepository, File file)
        {
            string fileId = file.RecID;
            if (fileRepository.ExistFile(fileId))
                throw new ArgumentException("File with recId exists");

            fileRepository.CreateFile(fileId);

            var connection = fileRepository.Connect(file.RecID);

            try
            {
                if (workingFolder != null)
                {
                    workingFolder.Create(file.RecID);
                }

                BuildRepo(file, connection);

                // Storing the commit's revision lets a later BuildFile see that the entity already
                // matches the repository and skip rebuilding.
                file.Revision = connection.Commit();
            }
            finally
            {
                if (connection != null)
                    connection.Dispose();
            }
        }

        /// <summary>
        /// The caller owns the connection and must dispose it; this method only builds and commits.
        /// </summary>
        public void UpdateRepositoryByFile(IFileRepository fileRepository, File file, IFileRepositoryConnection connection)
        {
            BuildRepo(file, connection);

            file.Revision = connection.Commit();
        }

        /// <summary>
        /// Rebuilds a File from the repository's current revision, either starting from the stored
        /// entity or a fresh one, and reports whether it was new and which entries changed.
        /// </summary>
        private File BuildFile(string fileId, out bool isNew, out IFileRepositoryEntryChange[] changedFiles)
        {
            var connection = gitFileRepository.Connect(fileId);
            try
            {
                var file = fileRepo.Read(fileId);
                if (file == null)
                {
                    file = fileFactory(ExistingMarker.Instance);
                    file.RecID = fileId;
                    isNew = true;
                }
                else
                {
                    isNew = false;
                    // Shortcut: when the stored revision already equals the repository revision,
                    // nothing is reapplied and the change list is empty.
                    if (file.Revision == connection.Revision)
                    {
                        changedFiles = new IFileRepositoryEntryChange[0];
                        return file;
                    }
                }

                FileRepositoryHistoryRecord revisionInfo = connection.GetRevisionInfo(connection.Revision);
                file.ModifiedAt = revisionInfo.Timestamp;

                // Changes are taken between the current revision and the one the entity was last
                // built at, with signature entries removed so folders only see content.
                changedFiles = connection.GetChanges(connection.Revision, file.Revision).Where(x => !x.EntryId.StartsWith(signatureFolder)).ToArray();
                // Groups changes by top-level folder with folder-relative ids; for example, with
                // separator '/', "tasks/a.json" goes under key "tasks" as "a.json", while
                // "_file.json" goes under key "" as "_file.json".
                ILookup<string, IFileRepositoryEntryChange> folderChangedItems = changedFiles.ToLookup(x => GetFolderName(x.EntryId),
                                                                                                      x =>
                                                                                                      (IFileRepositoryEntryChange)new EntryChange
                                                                                                          {
                                                                                                              Change =
                                                                                                                  x.Change,
                                                                                                              EntryId =
                                                                                                                  GetEntryName(x
                                                                                                                      .EntryId),
                                                                                                              VersionId =
                                                                                                                  x
                                                                                                                  .VersionId
                                                                                                          });

                foreach (FileItemsCollection folder in file.Folders)
                {
                    var folderEntries = new List<Tuple<string, List<IFileRepositoryEntryChange>>>();
                    foreach (var item in folderChangedItems)
                    {
                        // A folder may accept several keys, and a key may be accepted by more than
                        // one folder; each accepting folder gets its own list of the group's
                        // changes.
                        if(folder.AcceptsFolder(item.Key))
                            folderEntries.Add(new Tuple<string, List<IFileRepositoryEntryChange>>(item.Key, item.ToList()));
                    }
                    if (folderEntries.Count > 0)
                        folder.UpdateFromRepository(connection, folderEntries);
                }

                // Contains is checked first so the root handler only runs when at least one
                // root-level entry changed.
                if (folderChangedItems.Contains(""))//root folder
                {
                    UpdateFromRepository(connection, file, folderChangedItems[""]);
                }

                // Set only after all folders have been updated, so a failure above leaves the
                // revision stored in the entity unchanged.
                file.Revision = connection.Revision;
                return file;
            }
            finally
            {
                if (connection != null)
                    connection.Dispose();
            }
        }

        /// <summary>
        /// Writes common info and participants first, then each folder's modified items according
        /// to their state, then lets the folder write its own data; entries are only staged here
        /// and the caller commits.
        /// </summary>
        private void BuildRepo(File file, IFileRepositoryConnection connection)
        {
            UpdateRepository(connection, file);

            foreach (FileItemsCollection collection in file.Folders)
            {
                foreach (FileItem fileItem in collection.ModifiedItems)
                {
                    switch (fileItem.ItemState)
                    {
                        case FileItemValueState.Unchanged:
                            break;
                        case FileItemValueState.Changed:
                            // The state is reset before serializing so the item counts as clean
                            // after this pass; writing skips entries whose content version already
                            // matches.
                            fileItem.ItemState = FileItemValueState.Unchanged;
                            foreach (SerializedItem item in collection.SerializeItem(fileItem))
                            {
                                UpdateEntryIfChanged(connection, item.EntityId, item.Bytes);
                            }
                            break;
                        case FileItemValueState.Created:
                            fileItem.ItemState = FileItemValueState.Unchanged;

                            foreach (SerializedItem item in collection.SerializeItem(fileItem))
                            {
                                // A Created item whose entry already exists is handled as an
                                // update, so rebuilding after a partial write does not fail.
                                CreateEntryIfNew(connection, item.EntityId, item.Bytes);
                            }
                            break;
                        case FileItemValueState.Removed:
                            RemoveEntryIfExists(connection, collection.GetFullEntryId(fileItem.RecId));
                            // Attachments keep a second entry in the attachment info folder, which
                            // is removed together with the attachment itself.
                            if(collection.FolderName.Equals(AttachmentsCollection.AttachmentsFolder, StringComparison.OrdinalIgnoreCase))
                                RemoveEntryIfExists(connection, Path.Combine(AttachmentsCollection.AttachmentInfoFolder, fileItem.RecId));
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
                // Runs after the item loop, so the folder's own data is written after all item
                // entries.
                collection.UpdateRepository(connection);
            }
        }

        private void CreateEntry(IFileRepositoryConnection connection, string recId, IStreamSource streamSource)
        {
            connection.CreateEntry(recId, streamSource);
            // The signature is computed over the same stream source and written to
            // signature/recId, so content and signature are created together.
            var signatureData = cryptography.Sign(streamSource);
            connection.CreateEntry(Path.Combine(signatureFolder, recId), new ByteArrayStreamSource(signatureData));
        }

        private void CreateEntryIfNew(IFileRepositoryConnection connection, string recId, IStreamSource streamSource)
        {
            IFileRepositoryEntry entry = connection.GetEntry(recId);
            if (entry == null)
            {
                CreateEntry(connection, recId, streamSource);
                return;
            }

            UpdateEntryIfChanged(connection, recId, streamSource);
        }

        /// <summary>
        /// Lazily yields one search document per task of a task-capable component; a null or
        /// non-task component yields nothing.
        /// </summary>
        private IEnumerable<TaskSearchDocument> GetTaskDocuments(Component component)
        {
            if (component == null)
                yield break;

            var taskComponent = component.FileComponent as ITaskComponent;
            if (taskComponent == null)
                yield break;

            foreach (ITask task in taskComponent.GetTasks(component))
            {
                yield return new TaskSearchDocument
                                 {
                                     ComponentElementViewModelFullRecId = task.FullRecId,
                                     ComponentId = component.RecId,
                                     RecId = component.FileId,
                                     CreateDate = task.CreateDate,
                                     DueDate = task.EndDate,
                                     Performer = task.Performer != null ? task.Performer.RecId : "",
                                     IsClosed = task.Status.IsClosed,
                                     IsInProgress = task.Status.InProgress,
                                     IsOverdue = false,
                                     Words = task.Title + (task.Performer != null ? " " + task.Performer.UserName : "")
                                 };
            }
        }

        /// <summary>
        /// Strips the first path segment: "tasks/a.json" gives "a.json"; with no separator IndexOf
        /// returns -1, so Substring(0) returns the whole id unchanged.
        /// </summary>
        private string GetEntryName(string entryId)
        {
            if (entryId == null)
                return entryId;

            int i = entryId.IndexOf(Path.DirectorySeparatorChar);
            return entryId.Substring(i + 1);
        }

        /// <summary>
        /// Returns the first path segment, or an empty string for root entries with no separator,
        /// which BuildFile treats as the root folder.
        /// </summary>
        private string GetFolderName(string entryId)
        {
            if (entryId == null)
                return entryId;

            int i = entryId.IndexOf(Path.DirectorySeparatorChar);
            if (i < 0)
                return String.Empty;

            return entryId.Substring(0, i);
        }

        private void RemoveEntry(IFileRepositoryConnection connection, string recId)
        {
            connection.RemoveEntry(recId);
            connection.RemoveEntry(Path.Combine(signatureFolder, recId));
        }

        /// <summary>
        /// Removing an entry that is not present is a no-op, so repeated removals of the same item
        /// do not fail.
        /// </summary>
        private void RemoveEntryIfExists(IFileRepositoryConnection connection, string recId)
        {
            IFileRepositoryEntry entry = connection.GetEntry(recId);
            if (entry == null)
                return;

            RemoveEntry(connection, recId);
        }

        private void UpdateEntry(IFileRepositoryConnection connection, string recId, IStreamSource streamSource)
        {
            connection.UpdateEntry(recId, streamSource);
            var signatureData = cryptography.Sign(streamSource);
            connection.UpdateEntry(Path.Combine(signatureFolder, recId), new ByteArrayStreamSource(signatureData));
        }

        /// <summary>
        /// Creates a missing entry; otherwise rewrites it unless its stored VersionId equals the
        /// version computed from the new content. An entry with no VersionId is always rewritten.
        /// </summary>
        private void UpdateEntryIfChanged(IFileRepositoryConnection connection, string entryId, IStreamSource streamSource)
        {
            IFileRepositoryEntry entry = connection.GetEntry(entryId);
            if (entry == null)
            {
                CreateEntry(connection, entryId, streamSource);
                return;
            }

            if (entry.VersionId != null)
            {
                string versionId = connection.ComputeVersionId(streamSource);
                if (entry.VersionId == versionId)
                {
                    return;
                }
            }


            UpdateEntry(connection, entryId, streamSource);
        }

        /// <summary>
        /// Only a root-level "_file.json" change is read back; other root entries are ignored.
        /// </summary>
        private void UpdateFromRepository(IFileRepositoryConnection connection, File file, IEnumerable<IFileRepositoryEntryChange> entryChanges)
        {
            foreach (IFileRepositoryEntryChange entryChange in entryChanges)
            {
                if (entryChange.EntryId == "_file.json")
                {
                    IStreamSource source = connection.GetEntryContent("_file.json");
                    using (Stream contents = source.GetStream())
                    {
                        file.CommonInfo.PopulateViaConverter(contents, new JsonSerializerSettings());
                        // Clearing the flag keeps content just loaded from the repository from
                        // being written back by the next UpdateRepository.
                        file.CommonInfoChanged = false;
                    }
                }
            }
        }

        /// <summary>
        /// Writes "_file.json" whenever common info is flagged as changed, then adds both sides of
        /// every task assignment in the log record as participants before the items are serialized.
        /// </summary>
        private void UpdateRepository(IFileRepositoryConnection connection, File file)
        {
            if (file.CommonInfoChanged)
            {
                UpdateEntry(connection, "_file.json", new JsonSerilizationStreamSource(file.CommonInfo));
                file.CommonInfoChanged = false;
            }

            if (file.HasLogRecord)
            {
                foreach (ModificationFileItem modificationFileItem in file.LogRecord.Modifications)
                {
                    foreach (Modification modification in modificationFileItem.Modifications)
                    {
                        var taskAssigned = modification.Data.GetValueAs<TaskAssignedAttribute>();
                        if (taskAssigned != null)
                        {
                            file.EnsureParticipant(taskAssigned.From);
                            file.EnsureParticipant(taskAssigned.To);
                        }
                    }
                }
            }
        }

        #endregion
        #region Implementation of IMergeConflictResolver

        /// <summary>
        /// Entries whose name contains "file.json" always take the remote side; every other
        /// conflict is merged by its folder, and any exception during merging, including no
        /// matching folder, falls back to keeping both sides as copies.
        /// </summary>
        public void ResolveConflicts(IEnumerable<IMergeConflict> conflicts)
        {
            foreach (IMergeConflict conflict in conflicts)
            {
                if (conflict.Name.Contains("file.json"))
                {
                    conflict.TakeRemote();
                    continue;
                }
                try
                {
                    using (Stream localStream = conflict.OpenLocalStream())
                    using (Stream originStream = conflict.OpenOriginStream())
                    using (Stream remoteStream = conflict.OpenRemoteStream())
                    {
                        Stream merged = ResolveConflict(conflict.FullName, localStream, originStream, remoteStream);
                        conflict.TakeMerged(merged);
                    }
                }
                catch (Exception)
                {
                    // GetFileName inserts the tag before the extension, so "a.json" becomes
                    // "a(local).json" and "a(remote).json".
                    string localName = GetFileName(conflict.Name, "local");
                    string remoteName = GetFileName(conflict.Name, "remote");

                    conflict.CreateConflictCopy(localName, remoteName);
                }
            }
        }

        public void ResolveConflicts(IMergeTreeNode parent, IMergeResultTreeNode resultTree)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Merge-tree resolution is delegated to a root visitor that shares a new log record
        /// stamped with the current user and local time.
        /// </summary>
        public IMergeResultTreeNode ResolveConflicts(IMergeTreeNode parent)
        {
            var logRecord = new LogRecord(currentUserProvider.CurrentUser, DateTime.Now);
            var visitor = new RootMergeResolver(folderCollection, cryptography, jsonConflictResolver, attachmentResolver, logRecord);

            return visitor.Visit(parent);
        }

        #endregion

        /// <summary>
        /// Builds "{name}({postFix}){ext}", for example "notes.txt" with "remote" gives
        /// "notes(remote).txt"; a name with no extension gives "notes(remote)".
        /// </summary>
        private string GetFileName(string fileName, string postFix)
        {
            string ext = Path.GetExtension(fileName);
            string format = "{0}({1})";
            if (!String.IsNullOrEmpty(ext))
            {
                format += "{2}";
                // Only the extension at the end is removed.
                fileName = fileName.Substring(0, fileName.Length - ext.Length);
            }

            return String.Format(CultureInfo.InvariantCulture, format, fileName, postFix, ext);
        }

        private Stream ResolveConflict(string filename, Stream localStream, Stream originStream, Stream remoteStream)
        {
            // The first folder whose name is a prefix of the file name wins, so the collection's
            // order matters when folder names share a prefix.
            foreach (IFileFolder folder in folderCollection)
            {
                if (filename.StartsWith(folder.FolderName))
                {
                    return folder.ResolveConflict(filename, localStream, originStream, remoteStream);
                }
            }

            // Reached when no folder matches; ResolveConflicts catches this and creates conflict
            // copies instead.
            throw new NotImplementedException("Not implemented");
        }

        #region Implementation of IFileRepositoryFileUpdateSubscriber

        /// <summary>
        /// Only queues a build job; the rebuild itself runs later when the job is performed.
        /// </summary>
        public void OnFileUpdated(string fileId, string revision)
        {
            oneTimeJobRepository.Add(new BuildFileJob {FileId = fileId, FileRevision = revision});
        }

        /// <summary>
        /// Saves the rebuilt file as new or updated, replaces its task search documents, then
        /// notifies every subscriber.
        /// </summary>
        void OnFileChangedImpl(string fileId, string revision)
        {
            bool isNew;
            IFileRepositoryEntryChange[] changedFiles;
            File file = BuildFile(fileId, out isNew, out changedFiles);
            if (isNew)
            {
                fileRepo.Create(fileId, file);
            }
            else
            {
                fileRepo.Update(fileId, file);
            }

            IIndexDocument<ComponentElementViewModelBase, TaskSearchDocument> indexDocument = indexDocumentFactory();
            // All documents for the file are removed first so that tasks which no longer exist, or
            // an archived file's tasks, drop out of the index.
            indexDocument.RemoveDocuments(new[] {file.RecID});
            if (!file.CommonInfo.IsArchived)
            {
                List<TaskSearchDocument> taskDocuments = file.GetComponents().SelectMany(GetTaskDocuments).ToList();
                indexDocument.AddDocuments(taskDocuments);
            }

            foreach (IFileUpdateSubscriber fileUpdateSubscriber in fileUpdateSubscribers)
            {
                // Each subscriber is isolated: an exception is logged when error logging is
                // enabled and the remaining subscribers are still called.
                try
                {
                    fileUpdateSubscriber.OnFileUpdated(file, changedFiles, file.Revision);
                }
                catch (Exception ex)
                {
                    if (logger.IsErrorEnabled)
                    {
                        logger.ErrorException("Ошибка оповещения об изменении в деле", ex);
                    }
                }
            }
        }

        #endregion

        #region Implementation of IOneTimeJobPerformer

        string IOneTimeJobPerformer.RecId
        {
            get { return BuildFileJob.DefaultPerformerId; }
        }

        /// <summary>
        /// Jobs other than BuildFileJob are reported as failed; exceptions from the rebuild
        /// propagate to the caller.
        /// </summary>
        OneTimeJobResult IOneTimeJobPerformer.Perform(OneTimeJob job)
        {
            var buildFileJob = job as BuildFileJob;
            if (buildFileJob == null)
                return OneTimeJobResult.Failed;
            OnFileChangedImpl(buildFileJob.FileId, buildFileJob.FileRevision);
            return OneTimeJobResult.Complete;
        }
        #endregion
    }
}
