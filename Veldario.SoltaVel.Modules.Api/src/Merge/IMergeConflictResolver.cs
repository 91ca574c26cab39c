using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api.Merge
{
    /// <summary>
    /// Resolves the conflicts the store met while merging.
    /// </summary>
    public interface IMergeConflictResolver
    {
        void ResolveConflicts(IEnumerable<IMergeConflict> conflicts);
    }
}
