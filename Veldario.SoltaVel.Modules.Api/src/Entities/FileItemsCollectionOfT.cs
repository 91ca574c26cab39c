/*
 * In-memory store of one file's items of type T, keyed by RecId, with a change state on each item.
 * The public Add and Remove set states (Created, Changed, Removed) that ModifiedItems reports. The
 * internal Add and Remove change the dictionary directly and leave states alone. Enumeration hides
 * items marked Removed, while Count, Get, Contains and ModifiedItems still include them. History
 * and content lookups go through the owning File's repository using the full entry id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;


namespace Veldario.SoltaVel.Modules.Api.Entities
{
    [Newtonsoft.Json.JsonConverter(typeof(FileItemsCollectionJsonConverter))]
    public class FileItemsCollection<T> : FileItemsCollection, IEnumerable<T> where T : FileItem
    {
        private readonly IFileFolder folder;
        private readonly IIdGenerator<T> idGenerator;
        /// <summary>
        /// Keyed by RecId; items marked Removed stay here until the internal Remove drops them.
        /// </summary>
        private readonly Dictionary<string, T> values = new Dictionary<string, T>();



        
        public FileItemsCollection(File file, IFileFolder folder, IIdGenerator<T> idGenerator)
            : base(file, folder)
        {
            this.folder = folder;
            this.idGenerator = idGenerator;
        }

        public override int Count
        {
            get { return values.Count; }
        }

        public override IEnumerable ModifiedItems
        {
            // ToArray copies the matches, so later changes to the dictionary do not alter the
            // returned sequence.
            get { return values.Where(x =>
            {
                return x.Value.ItemState != FileItemValueState.Unchanged;
            }).Select(x => x.Value).ToArray(); }
        }

        public override Type Type
        {
             get { return typeof(T); }
        }

        public override string ItemTitle
        {
            get { return typeof(T).Name; }
        }


        /// <summary>
        /// Adds a new item. It returns early when the item is already in this collection and not
        /// marked Removed, and it assigns a RecId from the generator when the item has none.
        /// </summary>
        public void Add(T value)
        {
            if (value.Collection == this && value.ItemState != FileItemValueState.Removed) return;
            value.Collection = this;
            var id = value.RecId;

            if (id == null)
            {
                id = idGenerator.GenerateId(value);
                value.RecId = id;
            }
            

            T current;
            // Reusing the id of a Removed item replaces that item and marks the new one Changed.
            // Example: remove item "a", then add a new "a", and there is one Changed entry.
            // Reusing the id of a live item throws.
            if (values.TryGetValue(id, out current))
            {
                if(current.ItemState != FileItemValueState.Removed)
                    throw new InvalidOperationException("Значение с таким id уже существует");
                values.Remove(id);
                value.ItemState = FileItemValueState.Changed;
            }
            else
            {
                value.ItemState = FileItemValueState.Created;
            }

            // Stamps the owning file's RecID on the item.
            value.FileId = File.RecID;
            values.Add(id, value);

        }

        public T CreateItem()
        {
            // The cast throws InvalidCastException if the folder returns something other than a T.
            return (T) this.folder.CreateItem();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return values.Where(v => v.Value.ItemState != FileItemValueState.Removed).Select(v => v.Value).GetEnumerator() ;
        }

        public void Remove(T value)
        {
            if (value == null) return;
            
            if (value.Collection != this)
            {
                throw new InvalidOperationException();
            }

            // The indexer throws KeyNotFoundException for an unknown RecId, and the state change
            // goes to the stored instance, not to the argument.
            var current = values[value.RecId];

            // An item still in Created state is dropped outright, so it never shows in
            // ModifiedItems. Any other item stays in the dictionary as Removed, so its deletion is
            // reported.
            if (current.ItemState == FileItemValueState.Created)
            {
                Remove((FileItem) current);
            }
            else
            {
                current.ItemState = FileItemValueState.Removed;
            }
        }

        protected override IEnumerator EnumerateItems() { return GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Loading path: keeps the item's state and RecId and does not set FileId. If the RecId is
        /// already stored, the item's Collection is still set but the stored entry is kept.
        /// </summary>
        internal override void Add(FileItem value)
        {
         

            if (value.Collection == this) return;
            value.Collection = this;

            if (!values.ContainsKey(value.RecId))
            {
                values.Add(value.RecId, (T) value);
            }
        }

        internal override FileItem Get(string id)
        {
            T value;
            if (values.TryGetValue(id, out value))
            {
                return value;
            }

            return null;
        }

        /// <summary>
        /// Drops the entry whatever its state and detaches the item from this collection.
        /// </summary>
        internal override void Remove(FileItem value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value", "Переданный элемент коллекции не может быть null!");
            }

            values.Remove(value.RecId);
            value.Collection = null;
        }

        /// <summary>
        /// Scans the keys one by one; the result matches a dictionary lookup followed by the
        /// internal Remove.
        /// </summary>
        internal override FileItem RemoveAt(string id)
        {
            foreach (var kv in values)
            {
                if (kv.Key == id)
                {
                    var removedItem = kv.Value;
                    Remove(removedItem);
                    return removedItem;
                }
            }

            return null;
        }

        /// <summary>
        /// Compares each stored item's RecId, which is also its key, so items marked Removed still
        /// count as contained.
        /// </summary>
        public override bool Contains(string recId)
        {
            return values.Any(x =>
            {
                return x.Value.RecId == recId;
            });
        }

        public override void Clear()
        {
            foreach (var kv in values) kv.Value.Collection = null;
            values.Clear();
        }

        public override bool AcceptsFolder(string key)
        {
            return folder.AcceptsFolder(key);
        }

        /// <summary>
        /// Restamps every stored item, including those marked Removed, with the file's current
        /// RecID.
        /// </summary>
        internal override void UpdateFileRecId()
        {
            foreach (var kv in values)
            {
                kv.Value.FileId = File.RecID;
            }
        }

        /// <summary>
        /// Iterator: the connection opens on the first MoveNext and is disposed when enumeration
        /// ends or the enumerator is disposed.
        /// </summary>
        public IEnumerable<FileItemHistory> GetHistory(string entryId)
        {
            using (var conn = File.Repository.Connect(File.RecID))
            {
                foreach (var rec in conn.GetEntryHistory(GetFullEntryId(entryId)).VisitAllNodesByWave())
                {
                    yield return new FileItemHistory()
                    {
                        VersionId = rec.VersionId,
                        FileRevisionId = rec.FileRevisionId
                    };
                }
            }
            
        }

        /// <summary>
        /// A null entryVersion is passed to the repository as it is.
        /// </summary>
        public IStreamSource GetEntryContent(string entryId, string entryVersion = null)
        {
            return File.Repository.GetEntryContent(File.RecID, GetFullEntryId(entryId), entryVersion);
        }
    }
}
