using System.Collections.Generic;
using Veldario.SoltaVel.Modules.Api.Entities;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Определяет контракт подписчика, который обрабатывает события об обновлении файлов.
    /// </summary>
    public interface IFileUpdateSubscriber
    {
        /// <summary>
        /// Обрабатывает событие об обновлении данных в файле SoltaVel ODI V6.
        /// </summary>
        void OnFileUpdated(File file, IEnumerable<IFileRepositoryEntryChange> changes, string revision);
    }

}
