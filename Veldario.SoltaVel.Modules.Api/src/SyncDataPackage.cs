using System;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Пэйлоуд для отправки
    /// </summary>
    public class SyncDataPackage
    {
        /// <summary>
        /// Данные
        /// </summary>
        public byte[] Data { get; set; }

        /// <summary>
        /// id SoltaVel-документа
        /// </summary>
        public string SoltaVelID { get; set; }

        /// <summary>
        /// Ревизия SoltaVel-документа
        /// </summary>
        public long Revision { get; set; }

        /// <summary>
        /// Подпись
        /// </summary>
        public byte[] Sign { get; set; }

        /// <summary>
        /// Tells the receiver which kind of change this package carries.
        /// </summary>
        public SyncDataModifyType SynchronizeActivity { get; set; }
    }

    /// <summary>
    /// Wraps a synchronized item with its id and creation time.
    /// </summary>
    public class SyncData<T>
    {
        /// <summary>
        /// Уникальный id
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// Объект
        /// </summary>
        public T Item { get; set; }

        /// <summary>
        /// Время создания
        /// </summary>
        public DateTime CreatedAt { get; set; }
    }
}
