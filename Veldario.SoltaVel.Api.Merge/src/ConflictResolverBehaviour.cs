/*
 * Names which side wins when a merge cannot decide automatically.
 */
namespace Veldario.SoltaVel.Api.Merge
{
    public enum ConflictResolverBehaviour
    {
        AskUser = 0,
        TakeBranch,
        TakeRemote,
        TakeOrigin
    }
}
