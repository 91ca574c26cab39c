/*
 * Holds mutable repository settings as plain fields with get/set properties. The constructor seeds
 * the defaults: encryption and history on, a recommended cache delay of one second and a
 * recommended cache size of 10. Callers can overwrite any of these afterwards, and no value is
 * validated, so for example a zero or negative size is stored as given.
 */
using System;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class DefaultRepositoryOptions<T> : IRepositoryOptions<T>
    {
        private bool encript;
        private bool isHistoryEnabled;
        private TimeSpan recomendedCacheDelay;
        private int recomendedCacheSize;

        public DefaultRepositoryOptions()
        {
            IsEncripted = true;
            IsHistoryEnabled = true;
            RecomendedCacheDelay = TimeSpan.FromSeconds(1);
            RecomendedCacheSize = 10;
        }

        public bool IsEncripted
        {
            get { return this.encript; }
            set { this.encript = value; }
        }

        public bool IsHistoryEnabled
        {
            get { return this.isHistoryEnabled; }
            set { this.isHistoryEnabled = value; }
        }

        public TimeSpan RecomendedCacheDelay
        {
            get { return this.recomendedCacheDelay; }
            set { this.recomendedCacheDelay = value; }
        }

        public int RecomendedCacheSize
        {
            get { return this.recomendedCacheSize; }
            set { this.recomendedCacheSize = value; }
        }
    }
}
