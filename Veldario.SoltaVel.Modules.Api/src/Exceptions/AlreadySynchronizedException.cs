using System;

namespace Veldario.SoltaVel.Modules.Api.Exceptions
{
    /// <summary>
    /// Ошибка указывающая на попытку синхронизировать файл с тем же состоянием, ктороый есть в локальном хранилище
    /// </summary>
    public class AlreadySynchronizedException : Exception
    {
        /// <summary>
        /// Identifies the file and version that already match the local copy.
        /// </summary>
        public string FileId { get; private set; }
        public string Version { get; private set; }

        /// <summary>
        /// Only fileId appears in the message; the version is available through the Version
        /// property.
        /// </summary>
        public AlreadySynchronizedException(string fileId, string version)
            : base("Already synchronized "+fileId)
        {
            FileId = fileId;
            Version = version;
        }
    }
}
