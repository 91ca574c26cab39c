/*
 * Host application contract: instance identifier, UI-thread checks and dispatch, resource lookup
 * and override, and restart or shutdown.
 */
using System;

namespace Veldario.SoltaVel.Modules.Api
{
    public interface IApplication
    {
        string InstanceId { get; }
        bool IsCurrentThreadUiThread { get; }
        void ProcessUiMessages();
        void BeginInvokeUiThreadCall(Action action);
        object GetResource(object key);
        void OverrideResource(object key, object obj);
        void Restart();
        void ShutdownApp();
    }
}
