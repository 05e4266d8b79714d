/*
 * Keeps an overlay element placed on a canvas over a view, showing or hiding it as the item loads,
 * unloads and gains or loses children. Each layout change of the view calls ShowOverlay, and
 * LayoutOverlay places the overlay from the item's geometry. The nested factory makes disposable
 * scopes that add an element from CreateOverlayElement to a canvas and remove it again on Dispose.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Abstractions;
using App.Series;

namespace App.Overlays
{
	public abstract partial class CanvasOverlayBase : NamedItem
	{
		private FrameworkElement overlay;
		private Panel canvas;

		public CanvasOverlayBase(string name)
			: base(name)
		{
			GetView().LayoutChanged().AddHandler(new EventHandler<EventArgs>(View_LayoutChanged));
		}

		protected Panel Canvas
		{
			get
			{
				return canvas;
			}
		}

		protected virtual void OnClosed(EventArgs e)
		{
		}

		protected virtual void OnCanvasSized(EventArgs e)
		{
		}

		/// <summary>
		/// Hiding and then showing runs the same path as an unload followed by a load.
		/// </summary>
		protected void RefreshOverlay()
		{
			HideOverlay();
			ShowOverlay();
		}

		/// <summary>
		/// Child changes made during loading are skipped, and OnLoaded shows the overlay
		/// afterwards.
		/// </summary>
		public override void OnChildrenChanged(EventArgs e)
		{
			base.OnChildrenChanged(e);
			if (!IsLoading())
			{
				ShowOverlay();
			}
		}

		public override void OnChildrenRemoved(EventArgs e)
		{
			base.OnChildrenRemoved(e);
			if (!IsLoading())
			{
				HideOverlay();
			}
		}

		public override void OnLoaded(EventArgs e)
		{
			base.OnLoaded(e);
			ShowOverlay();
		}

		public override void OnUnloaded(EventArgs e)
		{
			base.OnUnloaded(e);
			HideOverlay();
		}

		private void View_LayoutChanged(object sender, EventArgs e)
		{
			ShowOverlay();
		}

		/// <summary>
		/// Acts only once a canvas is set. Top is the width plus 7, capped at the depth, and the
		/// height fills the rest, so the height is never negative. For example, width 20 and depth
		/// 100 give top 27 and height 73, while width 100 and depth 50 give top 50 and height 0.
		/// Horizontally the overlay spans from GetX() to GetRight().
		/// </summary>
		protected override void LayoutOverlay(Options options)
		{
			base.LayoutOverlay(options);
			if (canvas != null)
			{
				double top = Math.Min(GetWidth() + 7d, GetDepth());
				double height = GetDepth() - top;
				// Fully qualified because inside this class the bare name Canvas means the Panel
				// property, which has no SetLeft.
				System.Windows.Controls.Canvas.SetLeft(overlay, GetX());
				System.Windows.Controls.Canvas.SetTop(overlay, top);
				overlay.Width = GetRight() - GetX();
				overlay.Height = height;
			}
		}

		public override void OnInvalidated(EventArgs e)
		{
			base.OnInvalidated(e);
			GetView().InvalidateLayout();
		}

		/// <summary>
		/// The element and selection scopes both use ElementOverlayScope. A null element from
		/// CreateOverlayElement makes both the add and the remove no-ops.
		/// </summary>
		protected class OverlayAdornerFactory : OverlayHost.AdornerFactory
		{
			private CanvasOverlayBase owner;

			public OverlayAdornerFactory(CanvasOverlayBase owner)
				: base(owner)
			{
				this.owner = owner;
			}

			private IDisposable CreateOverlayScope(Canvas canvas)
			{
				return new OverlayScope(owner, canvas);
			}

			private IDisposable CreateElementScope(Canvas canvas)
			{
				return new ElementOverlayScope(owner, canvas);
			}

			private IDisposable CreateSelectionScope(Canvas canvas)
			{
				return new ElementOverlayScope(owner, canvas);
			}

			private class OverlayScope : IDisposable
			{
				private CanvasOverlayBase owner;
				private Canvas canvas;
				private UIElement element;

				public OverlayScope(CanvasOverlayBase owner, Canvas canvas)
				{
					this.owner = owner;
					this.canvas = canvas;
					element = CreateOverlayElement(owner);
					if (element != null)
					{
						canvas.Children.Add(element);
					}
				}

				public void Dispose()
				{
					if (element != null)
					{
						canvas.Children.Remove(element);
					}
				}
			}

			private class ElementOverlayScope : IDisposable
			{
				private CanvasOverlayBase owner;
				private Canvas canvas;
				private UIElement element;

				public ElementOverlayScope(CanvasOverlayBase owner, Canvas canvas)
				{
					this.owner = owner;
					this.canvas = canvas;
					element = CreateOverlayElement(owner);
					if (element != null)
					{
						canvas.Children.Add(element);
					}
				}

				public void Dispose()
				{
					if (element != null)
					{
						canvas.Children.Remove(element);
					}
				}
			}
		}
	}
}
