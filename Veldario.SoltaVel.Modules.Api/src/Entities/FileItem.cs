/*
 * Base state for items held inside a file: a link to the owning collection, write-once file and
 * record ids, a creation time, and a change state. The collection and id setters enforce that an
 * item is never moved or renamed in place; a copy is expected instead. GetFullRecId and ToString
 * build the full id through the collection, so they depend on the item having been attached first.
 */
using System;
using Newtonsoft.Json;

namespace Veldario.SoltaVel.Modules.Api.Entities
{
    /// <summary>
    /// Базовый класс для всех объектов содержащихся в деле
    /// </summary>
    public abstract class FileItem
    {
        private FileItemsCollection collection;
        private string fileId;
        private string recId;
        /// <summary>
        /// New items start as Created. HasChanges stays true until internal code sets the state to
        /// Unchanged.
        /// </summary>
        private FileItemValueState itemState = FileItemValueState.Created;

        public FileItem()
        {            
            CreateDate = DateTime.UtcNow;
        }

        /// <summary>
        /// Возвращает ссылку на коллекцию элементов, в которую входит данный объект
        /// </summary>
        [JsonIgnore]
        public FileItemsCollection Collection
        {
            get { return collection; }
            internal set
            {
                // Setting the same collection again does nothing.
                if (ReferenceEquals(collection, value)) return;
                // Moving the item directly between two collections throws. Detaching by setting
                // null is allowed, and so is attaching to a new collection after a detach.
                if (collection != null && value != null)
                    throw new InvalidOperationException(
                        "Нельзя перепривязывать объект к другому делу. Если вам нужен этот элемент в другом деле - создайте копию.");

                collection = value;
            }
        }

        /// <summary>
        /// Возвращает ссылку на дело, в котором содержится объект
        /// </summary>
        [JsonIgnore]
        public File File
        {
            get
            {
                if (Collection == null) return null;
                return Collection.File;
            }
        }

        public string FileId
        {
            get { return fileId; }
            set
            {
                // FileId can be set once. Repeating the same value is a no-op, but any other value
                // after it has been set throws, including null.
                if (fileId == value) return;
                if (fileId != null)
                    throw new InvalidOperationException(
                        string.Format(
                            "Нельзя менять идентификатор дела. Если вам нужен этот элемент в другом деле - создайте копию этого объекта. Id1 '{0}', Id2 '{1}'",
                            fileId, value));
                fileId = value;
            }
        }

        public DateTime CreateDate { get; set; }

        public FileItemValueState ItemState
        {
            get { return itemState; }
            internal set { itemState = value; }
        }

        [JsonIgnore]
        public bool HasChanges
        {
            get { return itemState != FileItemValueState.Unchanged; }
        }

        /// <summary>
        /// Идентификатор записи в пределах одного дела
        /// </summary>
        public string RecId
        {
            get { return recId; }
            set
            {
                if (recId == value) return;
                // The same write-once rule as FileId: once set, RecId cannot be changed or
                // cleared.
                if (recId != null)
                    throw new InvalidOperationException(string.Format(
                        "Нельзя менять идентификатор элемента с {0} на {1} в процессе работы приложения. Если вам нужен другой элемент то создайте копию.",
                        recId, value));

                recId = value;
            }
        }

        /// <summary>
        /// Возвращает идентификатор записи с добавлением категории
        /// </summary>
        /// <returns></returns>
        public string GetFullRecId()
        {
            if (collection == null)
            {
                // A detached item has no category to prefix, so this throws instead of returning
                // the bare id.
                throw new NullReferenceException("Элемент не добавлен в коллекцию элементов в папке.");
            }

            return collection.GetFullEntryId(recId);
        }

        /// <summary>
        /// Only an Unchanged item becomes Changed. A Created item stays Created, so new items are
        /// still seen as new.
        /// </summary>
        public void Invalidate()
        {
            if (itemState == FileItemValueState.Unchanged)
            {
                itemState = FileItemValueState.Changed;
            }
        }

        /// <summary>
        /// By default an item contributes no text to full-text search; subclasses override this to
        /// add content.
        /// </summary>
        public virtual string FetchFullTextSearchContent()
        {
            return string.Empty;
        }

        public override string ToString()
        {
            // A detached item falls back to its bare RecId, so ToString does not throw the way
            // GetFullRecId does.
            if (collection == null) return recId;
            return GetFullRecId();
        }
    }
}
