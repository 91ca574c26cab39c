/*
 * Holds the Component items of one File and is serialized through
 * FileItemsCollectionJsonConverter. Storage, change-state tracking and id assignment come from
 * FileItemsCollection<Component>. ComponentFolder.CreateCollection builds it with that folder's id
 * generator. The created, removed and updated overrides pass each item straight to the base
 * handlers.
 */
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Components;


namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Element collection
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(FileItemsCollectionJsonConverter))]
    public class ComponentCollection : FileItemsCollection<Component>
    {
        public ComponentCollection(File file, IFileFolder folder, IIdGenerator<Component> idGenerator)
            : base(file, folder, idGenerator)
        {
        }

        protected override void OnItemCreated(FileItem val)
        {
          
            base.OnItemCreated(val);
        }

        protected override void OnItemRemoved(FileItem val)
        {
           
            base.OnItemRemoved(val);
        }

        protected override void OnItemUpdated(FileItem val)
        {
           
            base.OnItemUpdated(val);
        }
    }
}
