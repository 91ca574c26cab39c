/*
 * Untyped three-way resolve contract; each flag marks whether its value exists.
 */
namespace Veldario.SoltaVel.Api.Merge
{
    public interface IConflictResolver
    {
        object Resolve(bool hasBranch, object branch, bool hasOrigin, object origin, bool hasRemote, object remote);
    }
}
