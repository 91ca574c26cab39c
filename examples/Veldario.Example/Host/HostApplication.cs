using System;
using System.Collections.Generic;
using Veldario.SoltaVel.Modules.Api;

namespace Veldario.Example.Host
{
    /// <summary>
    /// Stand-in for the desktop application (a caller service): one instance id, resources in a table, and no UI
    /// thread of its own, so UI calls run at once on the calling thread. Restart and shutdown are only recorded.
    /// </summary>
    public class HostApplication : IApplication
    {
        private readonly Dictionary<object, object> resources = new Dictionary<object, object>();

        public HostApplication(string instanceId)
        {
            InstanceId = instanceId;
        }

        public string InstanceId { get; }

        public bool IsCurrentThreadUiThread => true;

        public bool RestartRequested { get; private set; }

        public bool ShutdownRequested { get; private set; }

        public void ProcessUiMessages()
        {
        }

        public void BeginInvokeUiThreadCall(Action action) => action();

        public object GetResource(object key)
        {
            lock (resources) return resources.TryGetValue(key, out var value) ? value : null;
        }

        public void OverrideResource(object key, object obj)
        {
            lock (resources) resources[key] = obj;
        }

        public void Restart() => RestartRequested = true;

        public void ShutdownApp() => ShutdownRequested = true;
    }
}
