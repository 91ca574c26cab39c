using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api.Merge
{
    /// <summary>
    /// A node of the three-way merge tree the store hands in.
    /// </summary>
    public interface IMergeTreeNode
    {
        string Name { get; }

        IMergeTreeObject Origin { get; }

        IMergeTreeObject Branch { get; }

        IMergeTreeObject Remote { get; }

        IEnumerable<IMergeTreeNode> ChildNodes { get; }

        IMergeTreeNode Root { get; }

        IMergeTreeNode SignatureFolder { get; }

        IMergeTreeNode MainSignatureFolder { get; }
    }
}
