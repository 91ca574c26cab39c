/*
 * Classifies a merge tree node as directory, file or mixed by checking IsDirectory on those of its
 * origin, branch and remote sides that have a non-empty Id.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using Veldario.SoltaVel.Modules.Api.Merge;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
	public static class MergeHelper
	{
		public static NodeDirectoryStatus IsNodeDirectory(this IMergeTreeNode tree)
		{
			IMergeTreeObject[] objects = {tree.Origin, tree.Branch, tree.Remote};
			var presentSides = objects.Where(x => !string.IsNullOrEmpty(x.Id)).ToArray();
			// When no side has an Id, All returns true for the empty set, so the node counts as
			// Directory.
			if (presentSides.All(x => x.IsDirectory)) return NodeDirectoryStatus.Directory;
			if (presentSides.All(x => !x.IsDirectory)) return NodeDirectoryStatus.File;
			return NodeDirectoryStatus.Mixed;
		}

		public enum NodeDirectoryStatus
		{
			Directory,
			File,
			Mixed
		}
	}
}
