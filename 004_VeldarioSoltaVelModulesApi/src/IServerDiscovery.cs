using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Tracks the servers (instances) of other users that can be reached.
    /// </summary>
    public interface IServerDiscovery
    {
        IEnumerable<IDiscoveredServer> GetServers();
    }
}
