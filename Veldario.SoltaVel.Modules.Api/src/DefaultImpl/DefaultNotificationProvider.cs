/*
 * Notification provider that stores nothing: GetElements ignores its paging arguments and returns
 * a new empty list, the unread count is always zero, and PersistRange and Update do nothing.
 */
using System.Collections.Generic;
using Veldario.SoltaVel.Modules.Api.Notifications;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    class DefaultNotificationProvider : INotificationProvider
    {
        public System.Collections.Generic.IList<ClientNotification> GetElements(int skipResults = 0, int resultSize = 0)
        {
            return new List<ClientNotification>();
        }

        public void PersistRange(IEnumerable<ClientNotification> notifications)
        {
        }

        public int GetUnreadNotificationsCount()
        {
            return 0;
        }

        public void Update(ClientNotification notification)
        {
        }
    }
}
