using App.Boundaries;

namespace Variables
{
	/// <summary>
	/// The style of a diagram node: the direction its arrow points in.
	/// </summary>
	public class NodeStyle
	{
		private ArrowDirection direction;

		public NodeStyle()
		{
			direction = ArrowDirection.Right;
		}

		public ArrowDirection GetDirection()
		{
			return direction;
		}
	}
}
