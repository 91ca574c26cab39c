/*
 * Base for visitors that map a merge tree node to a merge result node.
 */
using Veldario.SoltaVel.Modules.Api.Merge;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    // ReSharper disable once InconsistentNaming
    public abstract class BaseMergeVisitor
    {
        public abstract IMergeResultTreeNode Visit(IMergeTreeNode src);
    }
}
