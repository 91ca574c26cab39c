/*
 * Folder for a file's change-log records. It supplies LogRecordCollection instances that use this
 * folder's id generator, and it returns a fixed display title.
 */
using Autofac;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Merge;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Фолдер журнала изменений
    /// </summary>
    public class LogFolder : BaseFolder<LogRecord>
    {
        public LogFolder(IIdGenerator<LogRecord> idGenerator, ISignCryptography signCryptography, IContainer container)
            : base(idGenerator, signCryptography, container)
        {
        }

        public override string Title
        {
            get { return "Журнал изменений"; }
        }

        /// <summary>
        /// Создает коллекцию записей журнала для файла
        /// </summary>
        public override FileItemsCollection CreateCollection(File file)
        {
            return new LogRecordCollection(file, this, IdGenerator);
        }
    }
}
