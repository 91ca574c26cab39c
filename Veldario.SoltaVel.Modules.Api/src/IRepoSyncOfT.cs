namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Synchronizes the repository of T; the caller hands it in.
    /// </summary>
    public interface IRepoSync<T> : IRepoSync
    {
    }
}
