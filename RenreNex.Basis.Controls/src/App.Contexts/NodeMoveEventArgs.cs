/*
 * Node event data with a from and a to name; Node() hides the base to return from, and To()
 * returns to.
 */
namespace App.Contexts
{
	using Commands;

	using global::Core;

	public class NodeMoveEventArgs : Commands.NodeEventArgs
	{
		private VersionedName from;

		private VersionedName to;

		public new VersionedName Node()
		{
			return from;
		}

		public VersionedName To()
		{
			return to;
		}

		public NodeMoveEventArgs(TreeNode node, VersionedName from, VersionedName to)
			: base(node)
		{
			this.from = from;
			this.to = to;
		}
	}
}
