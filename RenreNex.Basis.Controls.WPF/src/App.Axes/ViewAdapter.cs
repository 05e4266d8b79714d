using System.Windows;

namespace App.Axes
{
	/// <summary>
	/// The view through which an element is adapted to its canvas: the layout of its owner.
	/// </summary>
	public class ViewAdapter : Adapter
	{
		public ViewAdapter(Presentation.ResizableBase element)
		{
			Owner = element;
		}

		/// <summary>
		/// The box of the owner.
		/// </summary>
		protected override Rect ComputeBounds()
		{
			return Owner != null ? Owner.GetBounds() : Rect.Empty;
		}
	}
}
