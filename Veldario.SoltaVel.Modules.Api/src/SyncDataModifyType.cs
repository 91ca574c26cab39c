namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Kind of change a synchronization package carries.
    /// </summary>
    public enum SyncDataModifyType
    {
        Created,
        Updated,
        Deleted
    }
}
