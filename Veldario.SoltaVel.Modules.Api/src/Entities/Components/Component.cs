/*
 * A file item that names a component type by id and holds arbitrary data. The component's
 * behaviour is found lazily through the owning file's component collection, and background work is
 * handed to that component when it supports it.
 */
using Newtonsoft.Json;
using Veldario.SoltaVel.Modules.Api.Entities.Json;

namespace Veldario.SoltaVel.Modules.Api.Entities.Components
{
    [JsonConverter(typeof(ComponentJsonConverter))]
    public sealed class Component : FileItem
    {
        private IFileComponent fileComponent;
        private readonly FileItemObserver<object> data;

        public Component()
        {
            data = new FileItemObserver<object>(this, null);
            IsReadOnly = false;
            CreateDate = System.DateTime.UtcNow;
        }

        public string ComponentTypeId { get; set; }

        [JsonIgnore]
        internal string DataKey { get; set; }

        [JsonIgnore]
        public bool IsReadOnly { get; set; }

        public object Data
        {
            get { return data.Value; }
            set { data.Value = value; }
        }

        [JsonIgnore]
        public IFileComponent FileComponent
        {
            // A found component is cached. While the item has no File the result is null and the
            // lookup is retried on the next read. Changing ComponentTypeId after a successful
            // lookup does not refresh the cache.
            get { return fileComponent ?? (fileComponent = File?.ComponentCollection.GetComponent(ComponentTypeId)); }
        }

        public bool HasBackgroundTasks
        {
            get
            {
                var component = FileComponent as IBackgroundFileComponent;
                // False when there is no component or it has no background support.
                return component != null && component.NeedRunTask(this);
            }
        }

        public void PerformBackgroundTasks()
        {
            var component = FileComponent as IBackgroundFileComponent;
            // Does nothing in the same cases in which HasBackgroundTasks is false.
            component?.PerformBackgroundTasks(this);
        }
    }
}
