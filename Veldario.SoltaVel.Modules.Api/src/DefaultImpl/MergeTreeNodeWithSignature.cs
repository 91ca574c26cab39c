/*
 * Mirrors a merge tree into a tree that pairs each node with the same-named node of a separate
 * signature tree, and picks a default result for each. The constructor recurses over child nodes,
 * matches signature children by name, and links each wrapper to its parent. The parameterless
 * constructor sets nothing but the empty child list.
 */
using System.Collections.Generic;
using System.Linq;
using Veldario.SoltaVel.Modules.Api.Merge;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
	public class MergeTreeNodeWithSignature
	{
		private readonly IMergeTreeNode node;
		private readonly IMergeTreeNode signature;
		private readonly MergeTreeNodeWithSignature parent;
		private IList<MergeTreeNodeWithSignature> childNodes = new List<MergeTreeNodeWithSignature>();
		private IMergeTreeObject result;
		private IMergeTreeObject resultSignature;

		public MergeTreeNodeWithSignature(IMergeTreeNode node, IMergeTreeNode signature, MergeTreeNodeWithSignature parent = null)
		{
			this.node = node;
			this.signature = signature;
			this.parent = parent;

			Name = this.node.Name;

			if (node.ChildNodes != null)
				foreach (var child in node.ChildNodes)
				{
				    // A child with no same-named signature child gets a null signature, and so
				    // does its whole subtree. When signature is null, every child gets a null
				    // signature.
				    ChildNodes.Add(new MergeTreeNodeWithSignature(child, signature != null ? signature.ChildNodes.FirstOrDefault(x => x.Name == child.Name) : null,
				        this));
				}

			// When the branch Id equals the origin Id, the branch is unchanged, so the remote side
			// is taken. Otherwise the branch's own change wins. The signature result follows the
			// same side.
			if (this.node.Branch.Id == this.node.Origin.Id)
			{
				Result = this.node.Remote;
				if(this.signature != null)
					ResultSignature = this.signature.Remote;
			}
			else
			{
				Result = this.node.Branch;
				if (this.signature != null)
					ResultSignature = this.signature.Branch;
			}
		}

	    public MergeTreeNodeWithSignature()
	    {
	    }

	    public IList<MergeTreeNodeWithSignature> ChildNodes
		{
			get { return childNodes; }
            set { childNodes = value; }
		}

		public IMergeTreeNode Node
		{
			get { return node; }
		}

		public IMergeTreeNode Signature
		{
			get { return signature; }
		}

	    public string Name { get; set; }

	    public bool IsInConflict
		{
			get { return node.IsInConflict(); }
		}

		public IMergeTreeObject Result
		{
			get { return result; }
			set { result = value; }
		}

		public IMergeTreeObject ResultSignature
		{
			get { return resultSignature; }
			set { resultSignature = value; }
		}

		public MergeTreeNodeWithSignature Parent
		{
			get { return parent; }
		}

		public bool IsDirectory
		{
			get { return Node.Branch.IsDirectory; }
		}
    }
}
