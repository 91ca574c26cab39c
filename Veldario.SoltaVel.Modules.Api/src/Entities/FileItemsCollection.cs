/*
 * Base class for the items of one folder inside a File. Subclasses supply the storage through the
 * abstract members. This class uses them to apply change lists from the repository. A change list
 * passes through folder combining, then deleted-item detection, then the BeforeChangesApplied
 * hook. Each entry is then created, updated or deleted by reading its JSON content from the
 * connection. Finally AfterChangesApplied is called. Subclasses can react to single items through
 * the OnItemCreated, OnItemRemoved and OnItemUpdated hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Veldario.SoltaVel.Modules.Api.DefaultImpl;

namespace Veldario.SoltaVel.Modules.Api.Entities
{
    public abstract class FileItemsCollection : IEnumerable
    {
        private readonly File file;
        private readonly IFileFolder folder;

        public FileItemsCollection(File file, IFileFolder folder)
        {
            this.file = file;
            this.folder = folder;
        }

        public File File { get { return file; } }

        public string FolderName { get { return folder.FolderName; } }

        /// <summary>
        /// Storage members that subclasses implement. The repository methods below reach items only
        /// through Add, Remove, RemoveAt, Get and Contains.
        /// </summary>
        public abstract int Count { get; }
        public abstract IEnumerable ModifiedItems { get; }
        public abstract Type Type { get; }
        public abstract string ItemTitle { get; }

        internal abstract void Add(FileItem item);
        internal abstract void Remove(FileItem value);
        internal abstract FileItem RemoveAt(string id);
        internal abstract void UpdateFileRecId();

        public FileItem CreateItem()
        {
            return folder.CreateItem();
        }

        public abstract bool Contains(string recId);
        protected abstract IEnumerator EnumerateItems();
        IEnumerator IEnumerable.GetEnumerator() { return EnumerateItems(); }
        public abstract void Clear();

        public override string ToString()
        {
            return folder.FolderName ?? "" + Path.DirectorySeparatorChar;
        }

        public abstract bool AcceptsFolder(string key);
        internal abstract FileItem Get(string id);

        public virtual IEnumerable<Folders.SerializedItem> SerializeItem(FileItem item)
        {
            // Yields a single entry whose id is the folder name joined with the RecId. For
            // example, folder "Note" and RecId "42" give "Note/42", using the platform separator.
            // The item's JSON is wrapped as the byte source.
            yield return new Folders.SerializedItem
            {
                EntityId = Path.Combine(FolderName, item.RecId),
                Bytes = new CachedStreamSource(new JsonSerilizationStreamSource(item)),
            };
        }

        public virtual void UpdateFromRepository(IFileRepositoryConnection fileConnection, List<Tuple<string, List<IFileRepositoryEntryChange>>> fileRepositoryEntryChange)
        {
            // An empty change list returns at once, so AfterChangesApplied is not called in that
            // case.
            if (fileRepositoryEntryChange.Count == 0) return;
            var filteredItems = CombineMultipleFolders(fileRepositoryEntryChange);
            filteredItems = DetectDeletedItems(filteredItems);
            // ToList runs the lazy DetectDeletedItems iterator before the loop below adds or
            // removes items. All deletions are therefore worked out from the collection as it was
            // before any change.
            filteredItems = BeforeChangesApplied(filteredItems).ToList();

            foreach (var change in filteredItems)
            {
                switch (change.Change)
                {
                    case FileRepositoryEntryChange.Created:
                        CreateEntryByRepo(fileConnection, change.EntryId);
                        break;

                    case FileRepositoryEntryChange.Updated:
                        UpdateEntryByRepo(fileConnection, change.EntryId);
                        break;

                    case FileRepositoryEntryChange.Deleted:
                        DeleteEntryByRepo(fileConnection, change.EntryId);
                        break;

                    // Unmodified entries are skipped, but they still reach AfterChangesApplied.
                    case FileRepositoryEntryChange.Unmodified:
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
           
            // Receives the same list, including the Deleted entries made up by DetectDeletedItems.
            AfterChangesApplied(fileConnection.FileId, filteredItems);
        }

        /// <summary>
        /// Passes every incoming change through unchanged. It then adds a Deleted change, with a
        /// null VersionId, for each local item whose RecId was not mentioned. Duplicate entry ids
        /// are harmless because the dictionary is set through its indexer.
        /// </summary>
        protected virtual IEnumerable<IFileRepositoryEntryChange> DetectDeletedItems(IEnumerable<IFileRepositoryEntryChange> filteredItems)
        {
            var keys = new Dictionary<string, bool>();
            foreach (var item in filteredItems)
            {
                keys[item.EntryId] = true;
                yield return item;
            }

            foreach (FileItem item in this)
            {
                if (!keys.ContainsKey(item.RecId))
                {
                    yield return new EntryChange
                    {
                        Change = FileRepositoryEntryChange.Deleted,
                        EntryId = item.RecId,
                        VersionId = null
                    };
                }
            }
        }

        public virtual IEnumerable<IFileRepositoryEntryChange> CombineMultipleFolders(List<Tuple<string, List<IFileRepositoryEntryChange>>> fileRepositoryEntryChange)
        {
            // Only the first tuple's list is used and any others are ignored. A subclass that
            // spans several folders has to override this.
            return fileRepositoryEntryChange.First().Item2;
        }

        public void UpdateRepository(IFileRepositoryConnection connection)
        {
        }

        protected virtual void AfterChangesApplied(string fileId, IEnumerable<IFileRepositoryEntryChange> fileRepositoryEntryChange)
        {
        }

        protected virtual IEnumerable<IFileRepositoryEntryChange> BeforeChangesApplied(IEnumerable<IFileRepositoryEntryChange> fileRepositoryEntryChange)
        {
            return fileRepositoryEntryChange;
        }
        
        protected virtual FileItem DeserializeObject(IFileRepositoryConnection fileConnection, string entryId)
        {
            try
            {
                // The entry is read from its full path, folder name plus entry id. Missing content
                // is thrown, then wrapped as ApplicationException below.
                var fullEntryId = GetFullEntryId(entryId);
                var content = fileConnection.GetEntryContent(fullEntryId, null);
                if (content == null)
                {
                    throw new NullReferenceException($"Элемент дела {fullEntryId} не найден!");
                }

                using (var stream = content.GetStream())
                {
                    // An existing item is refilled in place, so other references to it see the new
                    // values. If no item exists, a new one is created with this id and added
                    // before it is filled.
                    var fileItem = Get(entryId);
                    if (fileItem == null)
                    {
                        fileItem = CreateItem();
                        fileItem.RecId = entryId;
                        Add(fileItem);
                    }
                    fileItem.PopulateViaConverter(stream, new JsonSerializerSettings());
                    return fileItem;
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException($"Элемент дела {entryId} не может быть загружен", e);
            }
        }

        public virtual string GetFullEntryId(string entryId)
        {
            return Path.Combine(FolderName, entryId);
        }

        /// <summary>
        /// An id that is already known is handled as an update. A new item is marked Unchanged,
        /// because its values were just read from the repository.
        /// </summary>
        private void CreateEntryByRepo(IFileRepositoryConnection fileConnection, string entryId)
        {
            if (Contains(entryId))
            {
                UpdateEntryByRepo(fileConnection, entryId);
                return;
            }
            var addItem = DeserializeObject(fileConnection, entryId);
            addItem.ItemState = FileItemValueState.Unchanged;
            Add(addItem);
            OnItemCreated(addItem);
        }

        private void DeleteEntryByRepo(IFileRepositoryConnection fileConnection, string entryId)
        {
            // RemoveAt returns null for an unknown id, so OnItemRemoved fires only for items that
            // were actually removed.
            var item = RemoveAt(entryId);
            if (item!=null)OnItemRemoved(item);
        }

        /// <summary>
        /// Resyncs the collection with a full listing of the folder. Listed ids that are known
        /// locally are updated, unknown ones are created, and local items not listed are deleted.
        /// </summary>
        private void ResetCollection(IFileRepositoryConnection fileConnection)
        {
            var listedIds = new Dictionary<string, bool>();
            var localIds = new Dictionary<string, bool>();
            foreach (FileItem item in this)
            {
                localIds.Add(item.RecId, true);
            }

            var entryIds = fileConnection.GetEntries(FolderName).ToArray();
            foreach (var entryId in entryIds)
            {
                listedIds.Add(entryId, true);
                if (localIds.ContainsKey(entryId))
                {
                   UpdateEntryByRepo(fileConnection, entryId);
                }
                else
                {
                    CreateEntryByRepo(fileConnection,entryId);
                }
            }

            foreach (FileItem item in this)
            {
                if (!listedIds.ContainsKey(item.RecId))
                {
                    DeleteEntryByRepo(fileConnection,item.RecId);
                }
            }
        }

        private void UpdateEntryByRepo(IFileRepositoryConnection fileConnection, string entryId)
        {
            // An id that is not present locally is handled as a create instead.
            var item = Get(entryId);
            if (item == null)
            {
                CreateEntryByRepo(fileConnection, entryId);
                return;
            }
            var addItem = DeserializeObject(fileConnection, entryId);
            addItem.ItemState = FileItemValueState.Unchanged;
            // DeserializeObject refills the existing instance, so the replacement happens only
            // when an override returns a different object.
            if (item != addItem)
            {
                Remove(item);
                Add(addItem);
            }

            OnItemUpdated(addItem);
        }

        /// <summary>
        /// These hooks are called after the collection has been changed, once for each created,
        /// removed or updated item.
        /// </summary>
        protected virtual void OnItemCreated(FileItem val)
        {

        }

        protected virtual void OnItemRemoved(FileItem val)
        {

        }

        protected virtual void OnItemUpdated(FileItem val)
        {

        }
    }
}
