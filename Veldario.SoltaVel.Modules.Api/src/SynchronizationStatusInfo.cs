/*
 * Records synchronization progress for one user and one file. Identity depends only on the file
 * and user ids, so Equals and GetHashCode ignore the revision and the last sync time, and two
 * records for the same pair count as equal.
 */
using System;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Информация о прогрессе синхронизации
    /// </summary>
    public class SynchronizationStatusInfo
    {
        /// <summary>
        /// Id пользователя
        /// </summary>
        public virtual string UserId { get; set; }

        /// <summary>
        /// Id SoltaVel-файла
        /// </summary>
        public virtual string FileId { get; set; }

        /// <summary>
        /// Ревизия SoltaVel-прогрессии
        /// </summary>
        public virtual string Revision { get; set; }

        /// <summary>
        /// Последняя синхронизация
        /// </summary>
        public virtual DateTime LastSynchronizedAt { get; set; }

        #region equals n' shit

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check stops a derived instance from equaling a base one, which keeps
            // equality symmetric.
            if (obj.GetType() != GetType()) return false;
            var other = obj as SynchronizationStatusInfo;
            if (other == null) return false;
            return string.Equals(FileId, other.FileId) && string.Equals(UserId, other.UserId);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null id hashes as 0; multiplying by 397 before the XOR keeps swapped FileId
                // and UserId values from giving the same hash.
                return ((FileId != null ? FileId.GetHashCode() : 0) * 397) ^
                       (UserId != null ? UserId.GetHashCode() : 0);
            }
        }

        public override string ToString()
        {
            return string.Format("FileId:{0}, UserId:{1}, Revision:{2}", FileId, UserId, Revision);
        }

        #endregion

    }
}
