/*
 * Contract that merges one member of three objects into a destination.
 */
namespace Veldario.SoltaVel.Api.Merge
{
    public interface IPropertyConflictResolver
    {
        void Resolve(object dst, bool hasBranch, object branch, bool hasOrigin, object origin, bool hasRemote, object remote);
    }
}
