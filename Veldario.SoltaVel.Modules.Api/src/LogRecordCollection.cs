/*
 * Collection of LogRecord items for a file, serialized with FileItemsCollectionJsonConverter. Its
 * internal Add override forwards straight to the base, so log records are stored the same way as
 * other items.
 */
using Veldario.SoltaVel.Modules.Api.Entities;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Log collection
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(FileItemsCollectionJsonConverter))]
    public class LogRecordCollection : FileItemsCollection<LogRecord>
    {
        public LogRecordCollection(File file, IFileFolder folder, IIdGenerator<LogRecord> idGenerator)
            : base(file, folder, idGenerator)
        {
        }

        internal override void Add(FileItem value)
        {
           
            
            base.Add(value);
        }
    }
}
