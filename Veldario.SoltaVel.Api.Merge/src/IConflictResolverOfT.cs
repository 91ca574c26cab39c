/*
 * Typed three-way resolve contract, returning the chosen value of type T.
 */
namespace Veldario.SoltaVel.Api.Merge
{
    public interface IConflictResolver<T>
    {
        T Resolve(bool hasBranch, T branch, bool hasOrigin, T origin, bool hasRemote, T remote);
    }
}
