using System;
using System.Collections.Generic;
using System.Threading;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Tracks the servers (instances) of other users that can be reached.
    /// </summary>
    public interface IServerDiscovery
    {
        IEnumerable<IDiscoveredServer> GetServers();

        IEnumerable<Uri> GetUserEndpoints(string userId);

        void ServerEndpointDiscovered(string serverId, string userId, Uri endpoint, CancellationToken cancellationToken);

        void ServerEndpointLost(string serverId, string userId, Uri endpoint);

        bool IsUserOnline(string userId);
    }
}
