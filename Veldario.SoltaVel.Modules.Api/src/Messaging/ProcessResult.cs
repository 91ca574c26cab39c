namespace Veldario.SoltaVel.Modules.Api.Messaging
{
    /// <summary>
    /// Outcome of processing a received message.
    /// </summary>
    public enum ProcessResult
    {
        Unset,
        Processed,
        Failed
    }
}
