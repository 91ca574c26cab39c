using System.Threading.Tasks;

namespace Veldario.SoltaVel.Modules.Api.Messaging
{
    /// <summary>
    /// Sends messages to other users; the caller hands it in.
    /// </summary>
    public interface IMessagingService
    {
        Task SendAsync(SendMessageTask[] tasks);
    }
}
