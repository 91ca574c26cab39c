/*
 * Handshakes with an endpoint asynchronously, and Supports checks whether this protocol accepts
 * the endpoint's URI.
 */
using System;
using System.Threading;
using System.Threading.Tasks;


namespace Veldario.SoltaVel.Modules.Api
{
    public interface IHandshakeProtocol
    {
        Task<HandshakeResult> Handshake(Uri endpoint, CancellationToken cancellationToken);
        bool Supports(Uri endpoint);
    }
}
