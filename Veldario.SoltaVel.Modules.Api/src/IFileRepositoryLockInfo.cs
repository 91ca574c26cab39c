using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// State and stack of one lock handle.
    /// </summary>
    public interface IFileRepositoryLockInfo
    {
        /// <summary>
        /// Статус ожидния дескриптра
        /// </summary>
        FileRepositoryLockInfoStatus Status { get; }

        /// <summary>
        /// Стек дескриптора
        /// </summary>
        string Stack { get; }
    }

}
