namespace Veldario.SoltaVel.Modules.Api.Notifications
{
    /// <summary>
    /// Gives the notifications of the client.
    /// </summary>
    public interface INotificationProvider
    {
    }
}
