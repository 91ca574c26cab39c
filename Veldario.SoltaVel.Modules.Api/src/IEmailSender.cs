using Veldario.SoltaVel.Modules.Api.Entities.Roles;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Sending mail; CanSendEmail should be checked before calling Send.
    /// </summary>
    public interface IEmailSender
    {
        /// <summary>
        /// Отправка сообщения
        /// </summary>
        /// <param name="recipientMails">Адрес получателей</param>
        /// <param name="from">Адрес отправителя</param>
        /// <param name="subject">Тема</param>
        /// <param name="body">Тело сообщения</param>
        void Send(string[] recipientMails, string from, string subject, string body);

        /// <summary>
        /// Проверка доступности отправки почты
        /// </summary>
        /// <returns>Возможность отправки сообщений</returns>
        bool CanSendEmail();
    }
}
