/*
 * Writes a merge tree to trace output in depth-first order, one node per line. Each line is
 * indented by one tab per level of depth.
 */
using System.Diagnostics;
using Veldario.SoltaVel.Modules.Api.Merge;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
	public class DisplayVisitor : BaseMergeVisitor
	{
		public override IMergeResultTreeNode Visit(IMergeTreeNode src)
		{
			Visit(src, 0);
			// The result wraps only the root's branch side, with null as the second argument.
			return new MergeResultTreeNode(src.Branch, null);
		}
		private void Visit(IMergeTreeNode src, int depth)
		{
			Trace.WriteLine(string.Format("{0}{1}", new string('\t', depth), src));
			foreach (IMergeTreeNode node in src.ChildNodes)
			{
				Visit(node, depth + 1);
			}
		}
	}
}
