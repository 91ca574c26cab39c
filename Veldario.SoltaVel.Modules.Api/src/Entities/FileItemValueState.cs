namespace Veldario.SoltaVel.Modules.Api.Entities
{
    /// <summary>
    /// State of an item against the stored file.
    /// </summary>
    public enum FileItemValueState
    {
        Created,
        Changed,
        Removed,
        Unchanged
    }
}
