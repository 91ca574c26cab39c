/*
 * Reads notifications by page, saves them in bulk, updates one at a time and counts the unread
 * ones.
 */
using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api.Notifications
{
    /// <summary>
    /// Gives the notifications of the client.
    /// </summary>
    public interface INotificationProvider
    {
        IList<ClientNotification> GetElements(int skipResults = 0, int resultSize = 0);

        void PersistRange(IEnumerable<ClientNotification> notifications);

        int GetUnreadNotificationsCount();

        void Update(ClientNotification notification);
    }
}
