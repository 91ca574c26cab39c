/*
 * A lazily created singleton resolver that copies one side of a merge node, recursively, into the
 * result tree without reading file contents.
 */
using Veldario.SoltaVel.Modules.Api.Merge;
using System.IO;
using System.IO.Compression;


namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class SimpleMerger : IConflictResolver
    {
        private static object lockObject = new object();
        private static volatile SimpleMerger instance;

        private SimpleMerger()
        {
        }

        /// <summary>
        /// Double-checked locking: the volatile field makes the published instance visible to
        /// threads that skip the lock.
        /// </summary>
        public static SimpleMerger Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObject)
                    {
                        if (instance == null)
                        {
                            instance = new SimpleMerger();
                        }
                    }
                }

                return instance;
            }
        }

        public Stream ResolveConflict(string filename, Stream localStream, Stream originStream, Stream remoteStream)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// RecId-шники всегда не совпадают, так как они случайно генерируются при создании. 
        /// Поэтому берем то, что не совпадает
        /// </summary>
        public IMergeResultTreeNode ResolveConflict(IMergeTreeNode mergeTreeNode, IMergeResultTreeNode parent)
        {
            // The branch wins if it differs from origin, otherwise remote wins, so a change on
            // either side is taken. For example, origin a, branch a, remote b gives b, while
            // origin a, branch c, remote b gives c.
            var winner = (mergeTreeNode.Origin.Id != mergeTreeNode.Branch.Id) ? mergeTreeNode.Branch : mergeTreeNode.Remote;
            // A winning null object means that side deleted the node, so nothing is added under
            // parent and its subtree is dropped.
            if (winner.Id == NullMergeTreeObject.Instance.Id)
                return NullMergeResultTreeNode.Instance;
            var result = new MergeResultTreeNode(winner, parent);
            foreach(var node in mergeTreeNode.ChildNodes)
                this.ResolveConflict(node, result);
            return result;
        }
    }
}
