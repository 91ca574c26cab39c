/*
 * Resolves one value by three-way merge, comparing branch and remote with origin using T's default
 * equality comparer. If both sides agree, or one side still matches origin while the other is
 * present, the result is chosen without consulting options. A real conflict falls to the
 * configured behaviour: either a fixed side preference or a merge dialog. The object overload
 * casts its arguments and forwards here.
 */
using System;
using System.Collections.Generic;

namespace Veldario.SoltaVel.Api.Merge
{
    public class DefaultConflictResolver<T> : IConflictResolver<T>, IConflictResolver
    {
        private readonly ConflictResolverOptions options;

        public DefaultConflictResolver(ConflictResolverOptions options)
        {
            this.options = options;
        }

        /// <summary>
        /// Example with all three present: origin 1, branch 1, remote 2 makes remoteAdded true, so
        /// 2 is returned; with branch 3 instead, no flag holds and the switch decides.
        /// </summary>
        public T Resolve(bool hasBranch, T branch, bool hasOrigin, T origin, bool hasRemote, T remote)
        {
            // didnt have branch at all, or branch equals origin: remote's change wins
            bool remoteAdded = (!hasBranch && !hasOrigin) || (hasBranch && hasOrigin && EqualityComparer<T>.Default.Equals(branch, origin));
            
            // didnt have remote at all, or remote equals origin: branch's change wins
            bool branchAdded = (!hasRemote && !hasOrigin) || (hasRemote && hasOrigin && EqualityComparer<T>.Default.Equals(remote, origin));

            // Both sides absent also counts as unchanged, returning the branch argument as passed.
            bool unchanged = (!hasBranch && !hasRemote) || (hasBranch && hasRemote && EqualityComparer<T>.Default.Equals(branch, remote));

            if (unchanged)
            {
                return branch;
            }
            else if (remoteAdded && hasRemote)
            {
                return remote;
            }
            else if (branchAdded && hasBranch)
            {
                return branch;
            }
            // Reached when the sides differ and no win rule applies, including a side that is
            // absent while the other still equals origin.
            switch (options.Behaviour)
            {
                case ConflictResolverBehaviour.AskUser:
                    var dialog = new MergeDialogForm(hasBranch, branch, hasOrigin, origin, hasRemote, remote);
                    dialog.ShowDialog();
                    // SelectedItem is cast to T, so a value of another type throws here.
                    return (T)dialog.SelectedItem;
                case ConflictResolverBehaviour.TakeBranch:
                    if (hasBranch) return branch;
                    if (hasRemote) return remote;
                    return origin;
                case ConflictResolverBehaviour.TakeRemote:
                    if (hasRemote) return remote;
                    if (hasBranch) return branch;
                    return origin;
                case ConflictResolverBehaviour.TakeOrigin:
                    if (hasOrigin) return origin;
                    if (hasBranch) return branch;
                    return remote;
                default:
                    // Values outside the enum's four members throw.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Non-generic entry point; each present argument must be castable to T, and null fails for value
        /// types; an absent one is read as default(T).
        /// </summary>
        public object Resolve(bool hasBranch, object branch, bool hasOrigin, object origin, bool hasRemote,
            object remote)
        {
            return Resolve(hasBranch, hasBranch ? (T) branch : default(T), hasOrigin, hasOrigin ? (T) origin : default(T), hasRemote,
                hasRemote ? (T) remote : default(T));
        }
    }
}
