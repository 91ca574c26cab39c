using System.Collections.Generic;
using Veldario.SoltaVel.Modules.Api.UI;

namespace Veldario.Example.Host
{
    /// <summary>Stand-in for the desktop client's UI messenger: the messages sent, in order (no window receives them).</summary>
    public class HostUiMessenger : IUiMessenger
    {
        public List<object> Sent { get; } = new List<object>();

        public void Send<TMessage>(TMessage message)
        {
            lock (Sent) Sent.Add(message);
        }
    }
}
