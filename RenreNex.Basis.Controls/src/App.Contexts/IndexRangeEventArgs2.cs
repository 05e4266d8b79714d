/*
 * Node event data with a start and an end index; Node() hides the base and returns start.
 */
namespace App.Contexts
{
	using Commands;

	public class IndexRangeEventArgs2 : NodeEventArgs
	{
		private int start;

		private int end;

		public new int Node()
		{
			return start;
		}

		public int EndIndex()
		{
			return end;
		}

		public IndexRangeEventArgs2(TreeNode node, int start, int end)
			: base(node)
		{
			this.start = start;
			this.end = end;
		}
	}
}
