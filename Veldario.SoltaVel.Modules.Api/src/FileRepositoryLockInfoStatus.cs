/*
 * Describes where a repository lock descriptor stands, as reported by
 * IFileRepositoryLockInfo.Status.
 */
namespace Veldario.SoltaVel.Modules.Api
{
    public enum FileRepositoryLockInfoStatus
    {
        None,
        Waiting,
        Working
    }
}
