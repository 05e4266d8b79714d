/*
 * Event data holding the single tree node an event concerns.
 */
namespace Commands
{
	using System;

	public class NodeEventArgs : EventArgs
	{
		private TreeNode node;

		public TreeNode Node()
		{
			return node;
		}

		public NodeEventArgs(TreeNode node)
		{
			this.node = node;
		}
	}
}
