/*
 * Batch event data: a parent node plus the collection of its child nodes that were added or
 * removed together.
 */
namespace Commands
{
	using System;
	using System.Collections;

	public class NodesEventArgs : EventArgs
	{
		private TreeNode node;

		private ICollection nodes;

		public TreeNode Node()
		{
			return node;
		}

		public ICollection Nodes()
		{
			return nodes;
		}

		public NodesEventArgs(TreeNode node, ICollection nodes)
		{
			this.node = node;
			this.nodes = nodes;
		}
	}
}
