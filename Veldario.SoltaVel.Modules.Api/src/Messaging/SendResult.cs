namespace Veldario.SoltaVel.Modules.Api.Messaging
{
    /// <summary>
    /// Outcome of sending a message.
    /// </summary>
    public enum SendResult
    {
        Unset,
        Sent,
        Failed
    }
}
