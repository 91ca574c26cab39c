namespace Veldario.SoltaVel.Modules.Api.Entities
{
    /// <summary>
    /// Synchronization state of a file for a user.
    /// </summary>
    public enum SynchronizationStatus
    {
        Unknown,
        InProgress,
        Synchronized,
        Failed
    }
}
