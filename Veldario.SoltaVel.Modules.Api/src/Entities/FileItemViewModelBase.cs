/*
 * Base for view models that show a file item. One constructor binds an item and the other binds a
 * component collection, and each leaves the other null.
 */
using Veldario.SoltaVel.Modules.Api.UI;

namespace Veldario.SoltaVel.Modules.Api.Entities
{
    public abstract class FileItemViewModelBase : ViewModelBase
    {
        protected readonly IFileComponentCollection Collection;
        private FileItem fileItem;
        
        public abstract string Name { get; }

        protected FileItemViewModelBase(FileItem fileItem, IUiMessenger messenger) : base(messenger)
        {
            this.FileItem = fileItem;
        }

        protected FileItemViewModelBase(IFileComponentCollection collection, IUiMessenger messenger) : base(messenger)
        {
            Collection = collection;
        }


        /// <summary>
        /// Идентификатор папки и записи
        /// </summary>
        public virtual string FullRecId
        {
            // Throws when no item is bound yet, or when the bound item is not in a collection.
            get { return FileItem.GetFullRecId(); }
        }

        public FileItem FileItem
        {
            get { return fileItem; }
            protected set { fileItem = value; }
        }

        public virtual void Reset(FileItem item)
        {
            // Swaps the item without raising a property change, so subclasses that show item data
            // must refresh it themselves.
            FileItem = item;
        }
    }
}
