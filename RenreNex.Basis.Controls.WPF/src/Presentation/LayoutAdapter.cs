using System.Windows;

namespace Presentation
{
	/// <summary>
	/// The layout of a node: the bounds it takes on the canvas, computed from the node's own
	/// bounds and kept until invalidated.
	/// </summary>
	public abstract class LayoutAdapter
	{
		private Rect bounds;
		private bool valid;

		/// <summary>
		/// Computes the bounds of the layout.
		/// </summary>
		protected abstract Rect ComputeBounds();

		/// <summary>
		/// Returns the bounds, computing them again once they were invalidated.
		/// </summary>
		public Rect GetBounds()
		{
			if (!valid)
			{
				bounds = ComputeBounds();
				valid = true;
			}
			return bounds;
		}

		/// <summary>
		/// Marks the bounds as stale, so the next GetBounds computes them again.
		/// </summary>
		public void InvalidateBounds()
		{
			valid = false;
		}
	}
}
