using System.Collections.Generic;


namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Определяет статистику репозитория файлов по имени FileId согласно спецификации SoltaVel ODRv5.
    /// </summary>
    public interface IFileRepositoryInfo

    {
        /// <summary>
        /// Имя репозитория файлов.
        /// </summary>
        string FileId { get; }

        /// <summary>
        /// Количество закрытых подключений на чтение.
        /// </summary>
        int ClosedReadCount { get; }

        /// <summary>
        /// Количество закрытых соединений на запись.
        /// </summary>
        int ClosedWriteCount { get; }

        /// <summary>
        /// Количество закрытых соединений.
        /// </summary>
        int ClosedCount { get; }

        /// <summary>
        /// Количество удержанных дескрипторов на чтение без открытых на запись.
        /// </summary>
        int HoldedReadCount { get; }

        /// <summary>
        /// Количество удержанных дескрипторов на запись.
        /// </summary>
        int HoldedWriteCount { get; }

        /// <summary>
        /// Общее количество удержанных дескрипторов.
        /// </summary>
        int HoldedCount { get; }

        /// <summary>
        /// Количество открытых дескрипторов на чтение.
        /// </summary>
        int OpenReadCount { get; }

        /// <summary>
        /// Количество открытых дескрипторов на запись.
        /// </summary>
        int OpenWriteCount { get; }

        /// <summary>
        /// Количество открытых дескрипторов.
        /// </summary>
        int OpenCount { get; }

        /// <summary>
        /// Количество ждущих дескрипторов на запись.
        /// </summary>
        int WaitingWriteCount { get; }

        /// <summary>
        /// Количество ждущих дескрипторов на чтение.
        /// </summary>
        int WaitingReadCount { get; }

        /// <summary>
        /// Общее количество ждущих дескрипторов.
        /// </summary>
        int WaitingCount { get; }

        /// <summary>
        /// Список <see cref="FileRepositoryLockInfo"/> содержащий открытие записи удаленных лок клиентов.
        /// </summary>
        ICollection<IFileRepositoryLockInfo> GetLocks();
    }
}
