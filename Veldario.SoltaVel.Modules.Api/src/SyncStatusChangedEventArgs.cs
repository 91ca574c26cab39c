/*
 * Event payload naming a user, a file and the new synchronization status reported for them.
 */
using Veldario.SoltaVel.Modules.Api.Entities;

namespace Veldario.SoltaVel.Modules.Api
{
    public class SyncStatusChangedEventArgs : System.EventArgs
    {
        public string UserId { get; set; }

        public string FileId { get; set; }

        public SynchronizationStatus NewStatus { get; set; }
    }
}
