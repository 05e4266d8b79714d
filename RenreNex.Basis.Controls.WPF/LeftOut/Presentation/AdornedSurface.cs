using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

namespace Presentation
{
	/// <summary>
	/// Represents a form element that can be connected.
	/// </summary>
	/// <remarks>The classes follows the <b>Adapter</b> design pattern [GoF].</remarks>
	public abstract class AdornedSurface : ContainerShape
	{
		#region поля

		private bool nodeCommentsVisibleVV;
		private bool nodeReferencesVisibleVV;
		private bool nodeCommentsVisibleV;
		private bool nodeReferencesVisibleV;

		#endregion

		#region вложенные классы

		/// <summary>
		/// Implements an adapter of a connectable form element.
		/// </summary>
		protected class SurfaceAdapter : GridElement.SurfaceEventAdapter
		{
			private readonly AdornedSurface ourObject;

			/// <summary>
			/// Initializes a new instance of the <see cref="SurfaceAdapter"/> class.
			/// </summary>
			/// <param name="element">A connectable form element.</param>
			public SurfaceAdapter(AdornedSurface element)
				: base(element)
			{
				ourObject = element;
			}
		}

		/// <summary>
		/// Implements a view of an adapter of a connectable form element.
		/// </summary>
		protected class AdornerBinder : GridElement.DisposableAdornerHost
		{
			private readonly AdornedSurface ourAdapter;

			/// <summary>
			/// Initializes a new instance of the <see cref="AdornerBinder"/> class.
			/// </summary>
			/// <param name="adapter">An adapter of a connectable form element.</param>
			public AdornerBinder(AdornedSurface adapter)
				: base(adapter)
			{
				ourAdapter = adapter;
			}

			/// <summary>
			/// Begins drawing the adorners on the canvas.
			/// </summary>
			/// <param name="canvas">The canvas.</param>
			private IDisposable Draw(Canvas canvas)
			{
				return new AdornerScope(ourAdapter, canvas);
			}

			/// <summary>
			/// Represents an adapter view when drawing.
			/// </summary>
			private class AdornerScope : IDisposable
			{
				private readonly AdornedSurface ourAdapter;
				private readonly Canvas ourCanvas;
				private readonly UIElement ourItem1;
				private readonly UIElement ourItem2;
				private readonly UIElement ourItem3;
				private readonly UIElement ourItem4;

				/// <summary>
				/// Initializes a new instance of the <see cref="AdornerScope"/> class.
				/// </summary>
				/// <param name="adapter">An adapter of a connectable form element.</param>
				/// <param name="canvas">The canvas.</param>
				public AdornerScope(AdornedSurface adapter, Canvas canvas)
				{
					ourAdapter = adapter;
					ourCanvas = canvas;

					// begin draw
					ourItem1 = CreateBorderAdorner(adapter);
					// Adorners are created in this order, then added in the same order, so later
					// ones are drawn on top of earlier ones on the canvas.
					ourItem2 = CreateShadowAdorner(adapter);
					ourItem3 = CreateHandleAdorner(adapter);
					ourItem4 = CreateTextAdorner(adapter);

					// A factory may return null; only the adorners actually created are added, and
					// only those are removed again in Dispose.
					if (ourItem1 != null)
						canvas.Children.Add(ourItem1);

					if (ourItem2 != null)
						canvas.Children.Add(ourItem2);

					if (ourItem3 != null)
						canvas.Children.Add(ourItem3);

					if (ourItem4 != null)
						canvas.Children.Add(ourItem4);
				}

				/// <summary>
				/// End draw.
				/// </summary>
				public void Dispose()
				{
					// Removal mirrors the additions made in the constructor, so disposing the
					// scope leaves the canvas children as they were before drawing.
					if (ourItem1 != null)
						ourCanvas.Children.Remove(ourItem1);

					if (ourItem2 != null)
						ourCanvas.Children.Remove(ourItem2);

					if (ourItem3 != null)
						ourCanvas.Children.Remove(ourItem3);

					if (ourItem4 != null)
						ourCanvas.Children.Remove(ourItem4);
				}
			}
		}

		#endregion

		#region события

		/// <summary>
		/// Occurs when the element has been loaded.
		/// </summary>
		public new event EventHandler ActiveChanged;

		/// <summary>
		/// Occurs when the element has been unloaded.
		/// </summary>
		public new event EventHandler ModeChanged;

		/// <summary>
		/// Occurs when the element has been activated.
		/// </summary>
		public event EventHandler Activated;

		/// <summary>
		/// Occurs when the element has been deactivated.
		/// </summary>
		public event EventHandler Deactivated;

		/// <summary>
		/// Raises the ActiveChanged event.
		/// </summary>
		/// <param name="e">The event data.</param>
		private void RaiseActiveChanged(EventArgs e)
		{
			if (ActiveChanged != null)
			{
				ActiveChanged(this, e);
			}
		}

		/// <summary>
		/// Raises the ModeChanged event.
		/// </summary>
		/// <param name="e">The event data.</param>
		private void RaiseModeChanged(EventArgs e)
		{
			if (ModeChanged != null)
			{
				ModeChanged(this, e);
			}
		}

		/// <summary>
		/// Raises the Activated event.
		/// </summary>
		/// <param name="e">The event data.</param>
		private void RaiseActivated(EventArgs e)
		{
			if (Activated != null)
			{
				Activated(this, e);
			}
		}

		/// <summary>
		/// Raises the Deactivated event.
		/// </summary>
		/// <param name="e">The event data.</param>
		private void RaiseDeactivated(EventArgs e)
		{
			if (Deactivated != null)
			{
				Deactivated(this, e);
			}
		}

		/// <summary>
		/// Refreshes the view after loading.
		/// </summary>
		/// <param name="e">The event data.</param>
		private void OnLoadedImpl(EventArgs e)
		{
			GetView().Invalidate();
		}

		/// <summary>
		/// Refreshes the view after unloading.
		/// </summary>
		/// <param name="e">The event data.</param>
		private void OnUnloadedImpl(EventArgs e)
		{
			GetView().Invalidate();
		}

		/// <summary>
		/// Redraws the connections after activation.
		/// </summary>
		/// <param name="e">The event data.</param>
		private void OnActivatedImpl(EventArgs e)
		{
			GetConnections().Draw();
		}

		/// <summary>
		/// Redraws the connections after deactivation.
		/// </summary>
		/// <param name="e">The event data.</param>
		private void OnDeactivatedImpl(EventArgs e)
		{
			GetConnections().Draw();
		}

		/// <summary>
		/// Called when the element has been loaded.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected virtual void OnLoaded(EventArgs e)
		{
			// Subscribers hear about the change before the view is invalidated, so handlers run
			// against the view state from before the refresh.
			RaiseActiveChanged(e);
			OnLoadedImpl(e);
		}

		/// <summary>
		/// Called when the element has been unloaded.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected virtual void OnUnloaded(EventArgs e)
		{
			RaiseModeChanged(e);
			OnUnloadedImpl(e);
		}

		/// <summary>
		/// Called when the element has been activated.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected virtual void OnActivated(EventArgs e)
		{
			// The event is raised first, and the connections are redrawn after the handlers have
			// run.
			RaiseActivated(e);
			OnActivatedImpl(e);
		}

		/// <summary>
		/// Called when the element has been deactivated.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected virtual void OnDeactivated(EventArgs e)
		{
			RaiseDeactivated(e);
			OnDeactivatedImpl(e);
		}

		#endregion

		#region методы

		/// <summary>
		/// Returns the adapter of element.
		/// </summary>
		protected override App.Axes.ViewAdapter CreateView()
		{
			return new SurfaceAdapter(this);
		}

		#endregion

		#region свойства

		/// <summary>
		/// Gets extra width of the element when the node is expanded.
		/// </summary>
		private double ActualExtraWidthIfNodeIsExpanded
		{
			get
			{
				// Width grows by 1.7 for each unit of the form width above one. For example, a
				// form width of 5 gives 12 + 4 * 1.7 = 18.8.
				double x = 1.7;

				// The form width may be 0, giving n = -1 and an extra width of 12 - 1.7 = 10.3.
				int n = IsChanging() - 1;
				return 12 + n * x;
			}
		}

		/// <summary>
		/// Gets extra height of the element when the node is expanded.
		/// </summary>
		private double ActualExtraHeightIfNodeIsExpanded
		{
			get
			{
				// Height grows by 0.7 for each unit above one. For example, a form width of 5
				// gives 7 + 4 * 0.7 = 9.8.
				double x = 0.7;

				int n = IsChanging() - 1;
				return 7 + n * x;
			}
		}

		/// <summary>
		/// Gets the extra width of the element when the node is expanded.
		/// </summary>
		protected override double GetExtraWidth()
		{
			double d1 = base.GetExtraWidth();
			// The extra width is added on top of the base value only while node comments are
			// shown; otherwise the base value is returned unchanged.
			double d2 = ShowNodeComments() ? ActualExtraWidthIfNodeIsExpanded : 0;
			return d1 + d2;
		}

		/// <summary>
		/// Gets the extra height of the element when the node is expanded.
		/// </summary>
		protected override double GetExtraHeight()
		{
			double d1 = base.GetExtraHeight();
			// The extra height follows the label-references flag, not the comments flag that
			// drives the width.
			double d2 = ShowNodeLabelReferences() ? ActualExtraHeightIfNodeIsExpanded : 0;
			return d1 + d2;
		}

		/// <summary>
		/// Whether the element can be selected.
		/// </summary>
		protected override bool IsSelectable()
		{
			return nodeCommentsVisibleVV;
		}

		/// <summary>
		/// Whether the element can be dragged.
		/// </summary>
		protected override bool CanDrag()
		{
			return nodeReferencesVisibleVV;
		}

		/// <summary>
		/// Whether the overlay is shown.
		/// </summary>
		protected bool IsOverlayShown()
		{
			return nodeCommentsVisibleV;
		}

		/// <summary>
		/// Whether the selection is visible.
		/// </summary>
		protected bool IsSelectionVisible()
		{
			return nodeReferencesVisibleV;
		}

		#endregion
	}
}
