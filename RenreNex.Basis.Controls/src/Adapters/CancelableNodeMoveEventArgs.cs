/*
 * Rename event data with a veto: Node() hides the base and returns false once any Allowed call has
 * passed false.
 */
namespace Adapters
{
	using App.Contexts;

	using Commands;

	using Core;

	public class CancelableNodeMoveEventArgs : NodeMoveEventArgs
	{
		private bool allowed = true;

		public new bool Node()
		{
			return allowed;
		}

		public void Allowed(bool value)
		{
			allowed &= value;
		}

		public CancelableNodeMoveEventArgs(Commands.TreeNode node, VersionedName from, VersionedName to)
			: base(node, from, to)
		{
		}
	}
}
