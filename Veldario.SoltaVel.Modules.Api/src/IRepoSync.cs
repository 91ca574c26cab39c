namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Synchronizes a repository; the caller hands it in.
    /// </summary>
    public interface IRepoSync
    {
    }
}
