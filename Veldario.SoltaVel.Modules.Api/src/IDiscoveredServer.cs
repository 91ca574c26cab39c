/*
 * A discovered server, described by its endpoints, instance identifier and user identifier.
 */
using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api
{
    public interface IDiscoveredServer
    {
        IEnumerable<DiscoveredServerUriInfo> Endpoints { get; }
        string InstanceId { get; }
        string UserId { get; }
    }

}
