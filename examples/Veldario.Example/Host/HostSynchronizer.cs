using Veldario.SoltaVel.Modules.Api;

namespace Veldario.Example.Host
{
    /// <summary>
    /// Plain stand-in for the caller's synchronization of T with other users (ISynchronizer, IRepoSync): the
    /// interfaces declare no members, so there is nothing to do here.
    /// </summary>
    public class HostSynchronizer<T> : ISynchronizer<T>, IRepoSync<T>
    {
    }
}
