/*
 * Supplies one shared placeholder node for the merge result tree, reached through Instance and
 * usable where an IMergeResultTreeNode is required. Reading Name returns the value of Id, while
 * navigating, attaching children or assigning any property throws.
 */
using System;
using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api.Merge
{
	/// <summary>
	/// Null object for tree nodes. Only Name works and always returns an empty string; every other
	/// member throws NotImplementedException.
	/// </summary>
	public class NullMergeResultTreeNode : IMergeResultTreeNode
	{
		/// <summary>
		/// Name reads this field on every get, so Name follows whatever Id holds at that moment.
		/// </summary>
		public static string Id = string.Empty;

		/// <summary>
		/// Built once, when the type is first used, through the private constructor.
		/// </summary>
		public static IMergeResultTreeNode Instance = new NullMergeResultTreeNode();

		public string Name
		{
			get
			{
				return Id;
			}
			set { throw new NotImplementedException("NullMergeResultTreeNode"); }
		}

		public IMergeTreeObject Branch
		{
			get { throw new NotImplementedException("NullMergeResultTreeNode"); }
			set { throw new NotImplementedException("NullMergeResultTreeNode"); }
		}

		public IReadOnlyList<IMergeResultTreeNode> ChildNodes
		{
			get { throw new NotImplementedException("NullMergeResultTreeNode"); }
			set { throw new NotImplementedException("NullMergeResultTreeNode"); }
		}

		/// <summary>
		/// A MergeResultTreeNode given this object as its parent reads Root before calling
		/// AddChild, so its constructor throws here.
		/// </summary>
		public IMergeResultTreeNode Root
		{
			get { throw new NotImplementedException("NullMergeResultTreeNode"); }
			set { throw new NotImplementedException("NullMergeResultTreeNode"); }
		}

		public IMergeResultTreeNode Parent
		{
			get { throw new NotImplementedException("NullMergeResultTreeNode"); }
			set { throw new NotImplementedException("NullMergeResultTreeNode"); }
		}

		public IMergeResultTreeNode SignatureFolder
		{
			get { throw new NotImplementedException("NullMergeResultTreeNode"); }
			set { throw new NotImplementedException("NullMergeResultTreeNode"); }
		}

		public IMergeResultTreeNode MainSignatureFolder
		{
			get { throw new NotImplementedException("NullMergeResultTreeNode"); }
			set { throw new NotImplementedException("NullMergeResultTreeNode"); }
		}

		/// <summary>
		/// Unlike the properties, this throws without a message naming the type.
		/// </summary>
		public void AddChild(IMergeResultTreeNode child)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// The private constructor leaves Instance as the only object of this type.
		/// </summary>
		private NullMergeResultTreeNode()
		{
		}
	}
}
