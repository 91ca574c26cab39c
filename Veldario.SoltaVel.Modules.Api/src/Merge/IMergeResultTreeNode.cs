/*
 * Unlike the three-sided input nodes, a result node holds only a branch object and a child list
 * that grows through AddChild, with links up to its parent and root.
 */
using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api.Merge
{
    /// <summary>
    /// A node of the merged tree being built.
    /// </summary>
    public interface IMergeResultTreeNode
    {
        string Name { get; }

        IMergeTreeObject Branch { get; }

        IReadOnlyList<IMergeResultTreeNode> ChildNodes { get; }

        IMergeResultTreeNode Root { get; }

        IMergeResultTreeNode Parent { get; }

        IMergeResultTreeNode SignatureFolder { get; }

        IMergeResultTreeNode MainSignatureFolder { get; }

        void AddChild(IMergeResultTreeNode child);
    }
}
