using System;
using System.Windows;

using App.Axes;

namespace Presentation
{
	/// <summary>
	/// The layout of a resizable node: the node's bounds, widened on each side by an offset the
	/// subclass may add to (room for handles drawn around the node).
	/// </summary>
	public abstract class BaseLayoutAdapter : Adapter
	{
		private readonly ResizableBase node;

		/// <summary>
		/// Creates the layout of the node.
		/// </summary>
		protected BaseLayoutAdapter(ResizableBase node)
		{
			this.node = node;
			Owner = node;
		}

		/// <summary>
		/// Returns the node whose layout this is.
		/// </summary>
		protected ResizableBase GetNode()
		{
			return node;
		}

		/// <summary>
		/// Returns the host of the node; null while the node is not attached.
		/// </summary>
		protected NodeHost GetHost()
		{
			return node.GetHost();
		}

		/// <summary>
		/// Returns the room taken to the left of the node.
		/// </summary>
		protected virtual int GetLeftOffset()
		{
			return 0;
		}

		/// <summary>
		/// Returns the room taken above the node.
		/// </summary>
		protected virtual int GetTopOffset()
		{
			return 0;
		}

		/// <summary>
		/// Returns the room taken to the right of the node.
		/// </summary>
		protected virtual int GetRightOffset()
		{
			return 0;
		}

		/// <summary>
		/// Returns the room taken below the node.
		/// </summary>
		protected virtual int GetBottomOffset()
		{
			return 0;
		}

		/// <summary>
		/// The node's bounds, at least MinimumSize wide and high, with the four offsets added
		/// around them.
		/// </summary>
		protected override Rect ComputeBounds()
		{
			Rect bounds = node.GetBounds();
			double left = bounds.Left - GetLeftOffset();
			double top = bounds.Top - GetTopOffset();
			double width = Math.Max(bounds.Width, MinimumSize) + GetLeftOffset() + GetRightOffset();
			double height = Math.Max(bounds.Height, MinimumSize) + GetTopOffset() + GetBottomOffset();
			return new Rect(left, top, width < 0 ? 0 : width, height < 0 ? 0 : height);
		}
	}
}
