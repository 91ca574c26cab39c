namespace Veldario.SoltaVel.Modules.Api.Notifications
{
    /// <summary>
    /// Kind of a client notification.
    /// </summary>
    public enum ClientNotificationType
    {
        Information,
        Warning,
        Error
    }
}
