using System.Windows;

namespace App.Arrows
{
	/// <summary>
	/// The layout of an element: the box it takes, computed when asked for and kept until
	/// invalidated.
	/// </summary>
	public abstract class ElementLayout : HandleBase
	{
		private Rect bounds;
		private bool valid;

		/// <summary>
		/// Computes the box of the element.
		/// </summary>
		protected abstract Rect ComputeBounds();

		/// <summary>
		/// Returns the box of the element.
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
		/// Marks the box as stale.
		/// </summary>
		public void InvalidateBounds()
		{
			valid = false;
		}
	}
}
