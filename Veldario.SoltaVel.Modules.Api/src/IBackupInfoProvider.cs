using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Предоставляет информацию что сервер содержит файлы с данными пользователя.
    /// </summary>
    public interface IBackupInfoProvider
    {
        /// <summary>
        /// Возвращает идентификаторы пользователей чей файлы хранятся на сервере.
        /// </summary>
        IEnumerable<string> GetBackupUserIds();
    }
}
