using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.DefaultImpl;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;

namespace Veldario.Example.Host
{
    /// <summary>
    /// In-memory version of the caller's handshake protocol for "memory:" endpoints: an endpoint where an instance
    /// listens answers with that instance's id and user, its delay being the time the answer took; an endpoint where
    /// nobody listens fails with ServerNotFoundException.
    /// </summary>
    public class InMemoryHandshakeProtocol : IHandshakeProtocol
    {
        public const string Scheme = "memory";
        private readonly ConcurrentDictionary<Uri, (string InstanceId, UserInfo User)> listening = new ConcurrentDictionary<Uri, (string, UserInfo)>();

        /// <summary>The instance of the given user starts answering at the endpoint.</summary>
        public void Listen(Uri endpoint, string instanceId, UserInfo user) => listening[endpoint] = (instanceId, user);

        public bool Supports(Uri endpoint) => endpoint.Scheme == Scheme;

        public Task<HandshakeResult> Handshake(Uri endpoint, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested) return Task.FromCanceled<HandshakeResult>(cancellationToken);
            var watch = Stopwatch.StartNew();
            if (!listening.TryGetValue(endpoint, out var server))
                return Task.FromException<HandshakeResult>(new ServerNotFoundException("Никто не отвечает по адресу " + endpoint));
            return Task.FromResult(new HandshakeResult { InstanceId = server.InstanceId, UserInfo = server.User, Delay = watch.Elapsed.TotalMilliseconds });
        }
    }
}
