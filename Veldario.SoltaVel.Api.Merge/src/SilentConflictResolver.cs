/*
 * Chooses a value from the configured behaviour alone. It makes no equality comparison with origin
 * and never shows a dialog.
 */
using System;

namespace Veldario.SoltaVel.Api.Merge
{
    public class SilentConflictResolver<T> : IConflictResolver<T>
    {
        private readonly ConflictResolverOptions options;

        public SilentConflictResolver(ConflictResolverOptions options)
        {
            this.options = options;
        }

        public T Resolve(bool hasBranch, T branch, bool hasOrigin, T origin, bool hasRemote, T remote)
        {
            switch (options.Behaviour)
            {
                // AskUser acts exactly like TakeBranch here, so there is no prompt.
                case ConflictResolverBehaviour.AskUser:
                    if (hasBranch) return branch;
                    if (hasRemote) return remote;
                    return origin;
                case ConflictResolverBehaviour.TakeBranch:
                    if (hasBranch) return branch;
                    if (hasRemote) return remote;
                    return origin;
                case ConflictResolverBehaviour.TakeRemote:
                    if (hasRemote) return remote;
                    if (hasBranch) return branch;
                    return origin;
                case ConflictResolverBehaviour.TakeOrigin:
                    // Origin is preferred, then branch. Remote is returned last even when
                    // hasRemote is false.
                    if (hasOrigin) return origin;
                    if (hasBranch) return branch;
                    return remote;
                default:
                    // Values outside the enum's four members throw.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
