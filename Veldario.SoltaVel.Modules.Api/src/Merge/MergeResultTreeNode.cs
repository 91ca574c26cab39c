/*
 * A node in a merge-result tree that wraps a merge tree object. The constructor adds the node to
 * its parent's children and takes the root from the parent, so a tree is built top-down by
 * creating each child with its parent. SignatureFolder lazily finds or creates this node's
 * counterpart under the root's child named "signature". It copies the chain of names by asking the
 * parent for its own counterpart first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Veldario.SoltaVel.Modules.Api.Merge
{
	public class MergeResultTreeNode : IMergeResultTreeNode
	{
		private readonly IMergeTreeObject branch;
		private readonly IMergeResultTreeNode parent;
		private readonly IMergeResultTreeNode root;

		private IMergeResultTreeNode signatureFolder;
		private readonly List<IMergeResultTreeNode> childs;

		public MergeResultTreeNode(IMergeTreeObject branch, IMergeResultTreeNode parent)
		{
			this.branch = branch;
			this.parent = parent;

			this.childs = new List<IMergeResultTreeNode>(3);
			// Name starts as the branch's name but can be set later.
			this.Name = branch.Name;

			if (parent == null)
			{
				root = this;
			}
			else
			{
				root = parent.Root;
				// AddChild throws if this node is already among the parent's children.
				parent.AddChild(this);
			}
		}

		public IMergeTreeObject Branch
		{
			get { return this.branch; }
		}

		private string name;
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				this.name = value;
			}
		}


		private ReadOnlyCollection<IMergeResultTreeNode> readOnlyChilds;
		private int lastKnown = -1;
		public IReadOnlyList<IMergeResultTreeNode> ChildNodes
		{
			get
			{
				// The read-only wrapper is rebuilt only when the child count has changed since the
				// last read.
				if (this.childs.Count != this.lastKnown)
				{
					this.readOnlyChilds = new ReadOnlyCollection<IMergeResultTreeNode>(this.childs);
					this.lastKnown = childs.Count;
				}

				return this.readOnlyChilds;
			}
		}

		public IMergeResultTreeNode Root
		{
			get
			{
				return this.root;
			}
		}

		public IMergeResultTreeNode Parent
		{
			get
			{
				return this.parent;
			}
		}

		public IMergeResultTreeNode SignatureFolder
		{
			get
			{
				return this.signatureFolder ?? (this.signatureFolder = EnsureFolderSignature());
			}
		}

		public IMergeResultTreeNode MainSignatureFolder
		{
			get
			{
				if (this.root == this)
				{
					// First throws InvalidOperationException when the root has no child named
					// exactly "signature"; this match is case-sensitive.
					return this.root.ChildNodes.First(a => a.Name == "signature");
				}

				return this.root.MainSignatureFolder;
			}
		}

		public void AddChild(IMergeResultTreeNode child)
		{
			if (childs.Contains(child)) throw new ArgumentException("В дереве уже есть этот потомок");
			childs.Add(child);
		}

		private IMergeResultTreeNode EnsureFolderSignature()
		{
			if (this.MainSignatureFolder == this)
				return this;

			// The root's counterpart is the signature folder itself.
			if (this.parent == null)
			{
				return this.MainSignatureFolder;
			}

			// Recursive: for a node a/b, b's counterpart is looked for among the children of a's
			// counterpart, matching names without regard to case.
			foreach (var child in this.parent.SignatureFolder.ChildNodes)
			{
				if (string.Equals(child.Name, this.Name, StringComparison.InvariantCultureIgnoreCase))
					return child;
			}

			// The new node shares this node's branch, and its constructor adds it under the
			// parent's counterpart, so later lookups find it.
			return new MergeResultTreeNode(this.branch, this.parent.SignatureFolder)
			{
				Name = this.Name
			};
		}
	}
}
