using System;
using System.Windows;
using System.Windows.Controls;

namespace App.Axes
{
	/// <summary>
	/// The view of a node on a canvas: its layout, and the adorner it draws while there is one.
	/// </summary>
	public class ViewBase : Presentation.LayoutAdapter
	{
		private readonly Presentation.ResizableBase element;
		private Canvas canvas;
		private App.Series.WPFCommand.AdornerBase adorner;
		private IDisposable drawn;

		/// <summary>
		/// Creates the view of a node that lays itself out.
		/// </summary>
		protected ViewBase()
		{
		}

		/// <summary>
		/// Creates the view of the node.
		/// </summary>
		public ViewBase(Presentation.ResizableBase element)
		{
			this.element = element;
		}

		/// <summary>
		/// Returns the element the view shows.
		/// </summary>
		public Presentation.ResizableBase GetElement()
		{
			return element;
		}

		/// <summary>
		/// The box of the element.
		/// </summary>
		protected override Rect ComputeBounds()
		{
			return element != null ? element.GetBounds() : Rect.Empty;
		}

		/// <summary>
		/// Returns the canvas the view is on; null while it is on none.
		/// </summary>
		public Canvas GetCanvas()
		{
			return canvas;
		}

		public void Attach(Canvas value)
		{
			canvas = value;
			Refresh();
		}

		public void Detach()
		{
			Clear();
			canvas = null;
		}

		/// <summary>
		/// Sets the adorner the view draws; null draws none.
		/// </summary>
		public void SetAdorner(App.Series.WPFCommand.AdornerBase value)
		{
			adorner = value;
			Refresh();
		}

		/// <summary>
		/// Marks what is drawn as stale and draws it again.
		/// </summary>
		public void Invalidate()
		{
			InvalidateBounds();
			OnSurfaceUpdate(EventArgs.Empty);
			Refresh();
		}

		/// <summary>
		/// Draws the view again.
		/// </summary>
		public void Refresh()
		{
			Clear();
			if (canvas != null && adorner != null)
			{
				drawn = adorner.Draw(canvas);
			}
		}

		/// <summary>
		/// Called when what the view draws has become stale.
		/// </summary>
		public virtual void OnSurfaceUpdate(EventArgs e)
		{
		}

		private void Clear()
		{
			if (drawn != null)
			{
				drawn.Dispose();
				drawn = null;
			}
		}
	}
}
