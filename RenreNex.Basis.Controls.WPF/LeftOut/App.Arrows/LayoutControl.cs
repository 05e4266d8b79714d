using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using App.Presentation;

namespace App.Arrows
{
	/// <summary>
	/// Represents the layout control with content, state, size and layout events.
	/// </summary>
	public abstract partial class LayoutControl : ContextBase
	{
		private EventHandler contentChanged;
		private EventHandler stateChanged;
		private EventHandler sizeChanged;
		private EventHandler layoutChanged;

		private bool isExpanded;
		private bool isCollapsed;
		private bool isLocked;
		private bool isReadOnly;

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public LayoutControl(string n) : base(n)
		{
		}

		/// <summary>
		/// Creates the view.
		/// </summary>
		protected override IPresenter CreateView()
		{
			// Each call to CreateView returns a new ContentScope bound to this control.
			return new ContentScope(this);
		}

		/// <summary>
		/// Adds a handler of the content changed event.
		/// </summary>
		public void AddContentChanged(EventHandler handler)
		{
			contentChanged += handler;
		}

		/// <summary>
		/// Removes a handler of the content changed event.
		/// </summary>
		public void RemoveContentChanged(EventHandler handler)
		{
			contentChanged -= handler;
		}

		/// <summary>
		/// Adds a handler of the state changed event.
		/// </summary>
		public void AddStateChanged(EventHandler handler)
		{
			stateChanged += handler;
		}

		/// <summary>
		/// Removes a handler of the state changed event.
		/// </summary>
		public void RemoveStateChanged(EventHandler handler)
		{
			stateChanged -= handler;
		}

		/// <summary>
		/// Adds a handler of the size changed event.
		/// </summary>
		public void AddSizeChanged(EventHandler handler)
		{
			sizeChanged += handler;
		}

		/// <summary>
		/// Removes a handler of the size changed event.
		/// </summary>
		public void RemoveSizeChanged(EventHandler handler)
		{
			sizeChanged -= handler;
		}

		/// <summary>
		/// Adds a handler of the layout changed event.
		/// </summary>
		public void AddLayoutChanged(EventHandler handler)
		{
			layoutChanged += handler;
		}

		/// <summary>
		/// Removes a handler of the layout changed event.
		/// </summary>
		public void RemoveLayoutChanged(EventHandler handler)
		{
			layoutChanged -= handler;
		}

		private void RaiseContentChanged(EventArgs eventArgs)
		{
			// The null check skips raising when no handler is subscribed.
			if (contentChanged != null) {
				contentChanged(this, eventArgs);
			}
		}

		private void RaiseStateChanged(EventArgs eventArgs)
		{
			if (stateChanged != null) {
				stateChanged(this, eventArgs);
			}
		}

		private void RaiseSizeChanged(EventArgs eventArgs)
		{
			if (sizeChanged != null) {
				sizeChanged(this, eventArgs);
			}
		}

		private void RaiseLayoutChanged(EventArgs eventArgs)
		{
			if (layoutChanged != null) {
				layoutChanged(this, eventArgs);
			}
		}

		private void RefreshContentView(EventArgs eventArgs)
		{
			GetView().Refresh();
		}

		private void RefreshStateView(EventArgs eventArgs)
		{
			GetView().Refresh();
		}

		private void InvalidateSize(EventArgs eventArgs)
		{
			GetRenderer().Invalidate();
		}

		private void InvalidateLayout(EventArgs eventArgs)
		{
			GetRenderer().Invalidate();
		}

		/// <summary>
		/// Handles the content change.
		/// </summary>
		protected virtual void OnContentChanged(EventArgs eventArgs)
		{
			// Subscribers are notified before the view refreshes, so handlers run while the view
			// still shows the old content.
			this.RaiseContentChanged(eventArgs);
			RefreshContentView(eventArgs);
		}

		/// <summary>
		/// Handles the state change.
		/// </summary>
		protected virtual void OnStateChanged(EventArgs eventArgs)
		{
			this.RaiseStateChanged(eventArgs);
			RefreshStateView(eventArgs);
		}

		/// <summary>
		/// Handles the size change.
		/// </summary>
		protected virtual void OnSizeChanged(EventArgs eventArgs)
		{
			// Size and layout changes invalidate the renderer and leave the view alone, unlike
			// content and state changes, which refresh the view.
			RaiseSizeChanged(eventArgs);
			InvalidateSize(eventArgs);
		}

		/// <summary>
		/// Handles the layout change.
		/// </summary>
		protected virtual void OnLayoutChanged(EventArgs eventArgs)
		{
			RaiseLayoutChanged(eventArgs);
			InvalidateLayout(eventArgs);
		}

		/// <summary>
		/// The stencil size.
		/// </summary>
		private double StencilSize {
			// Grows by 1.7 per step from a base of 12 at stencil size 1, e.g. size 3 gives 2 × 1.7
			// + 12 = 15.4.
			get { return (GetStencilSize() - 1) * 1.7 + 12d; }
		}

		/// <summary>
		/// The additional stencil size.
		/// </summary>
		private double StencilSize2 {
			// Grows by 0.7 per step from a base of 7 at size 1, e.g. size 3 gives 2 × 0.7 + 7 =
			// 8.4.
			get { return (GetStencilSize() - 1) * 0.7 + 7d; }
		}
		
		/// <summary>
		/// Height.
		/// </summary>
		protected override double GetHeight()
		{
			// The extra height is added only when a stencil name is shown.
			return base.GetHeight() + (HasStencilName ? StencilSize2 : 0d);
		}

		/// <summary>
		/// Width.
		/// </summary>
		protected override double GetWidth()
		{
			// Width uses the larger StencilSize allowance, and only when stencil text is shown.
			return base.GetWidth() + (HasStencilText ? StencilSize : 0d);
		}

		/// <summary>
		/// Whether the control is expanded.
		/// </summary>
		protected override bool IsExpanded {
			get { return isExpanded; }
		}

		/// <summary>
		/// Whether the control is collapsed.
		/// </summary>
		protected override bool IsCollapsed {
			get { return isCollapsed; }
		}

		/// <summary>
		/// Whether the control is locked.
		/// </summary>
		protected bool IsLocked()
		{
			return isLocked;
		}

		/// <summary>
		/// Whether the control is read-only.
		/// </summary>
		protected bool IsReadOnly()
		{
			return isReadOnly;
		}

		/// <summary>
		/// Defines the content scope class.
		/// </summary>
		protected class ContentScope : GraphicalChartControl.ChartShapeView
		{
			private readonly LayoutControl owner;

			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			public ContentScope(LayoutControl element) : base(element)
			{
				this.owner = element;
			}
		}

		/// <summary>
		/// Defines the shape renderer class.
		/// </summary>
		protected class ScopedLayout : GraphicalChartControl.ChartShapeRenderer
		{
			private readonly LayoutControl owner;

			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			public ScopedLayout(LayoutControl element) : base(element)
			{
				this.owner = element;
			}

			private IDisposable WithChildren(Canvas canvas)
			{
				return new CanvasScope(owner, canvas);
			}

			// Represents the children
			private class CanvasScope : IDisposable
			{
				private readonly LayoutControl owner;
				private readonly Canvas canvas;
				private readonly UIElement leftAdorner;
				private readonly UIElement rightAdorner;
				private readonly UIElement topAdorner;
				private readonly UIElement bottomAdorner;

				/// <summary>
				/// Adorners are added in left, right, top, bottom order; each null adorner is
				/// skipped both here and in Dispose.
				/// </summary>
				public CanvasScope(LayoutControl element, Canvas canvas)
				{
					this.owner = element;
					this.canvas = canvas;
					this.leftAdorner = CreateLeftAdorner(element);
					this.rightAdorner = CreateRightAdorner(element);
					this.topAdorner = CreateTopAdorner(element);
					this.bottomAdorner = CreateBottomAdorner(element);
					if (leftAdorner != null) {
						canvas.Children.Add(leftAdorner);
					}
					if (rightAdorner != null) {
						canvas.Children.Add(rightAdorner);
					}
					if (topAdorner != null) {
						canvas.Children.Add(topAdorner);
					}
					if (bottomAdorner != null) {
						canvas.Children.Add(bottomAdorner);
					}
				}

				/// <summary>
				/// Dispose removes exactly the adorners this scope added and leaves other canvas
				/// children untouched.
				/// </summary>
				public void Dispose()
				{
					if (leftAdorner != null) {
						canvas.Children.Remove(leftAdorner);
					}
					if (rightAdorner != null) {
						canvas.Children.Remove(rightAdorner);
					}
					if (topAdorner != null) {
						canvas.Children.Remove(topAdorner);
					}
					if (bottomAdorner != null) {
						canvas.Children.Remove(bottomAdorner);
					}
				}
			}
		}
	}
}
