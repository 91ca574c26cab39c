using System;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Options of the repository of T.
    /// </summary>
    public interface IRepositoryOptions<T>
    {
        bool IsEncripted { get; }

        bool IsHistoryEnabled { get; }

        TimeSpan RecomendedCacheDelay { get; }

        int RecomendedCacheSize { get; }
    }
}
