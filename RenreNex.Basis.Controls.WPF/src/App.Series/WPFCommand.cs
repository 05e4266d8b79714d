using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace App.Series
{
	/// <summary>
	/// A diagram element that hosts its layers and is shown on a canvas through its view: it may
	/// be enabled or not, knows whether the pointer is over it, and shows the adorner of its kind
	/// while it is resized or moved. It tells its observers of the changes of what it shows.
	/// </summary>
	public abstract class WPFCommand : global::Model.ElementHost
	{
		private readonly object model;
		private bool enabled = true;
		private bool entered;
		private bool restoring;
		private bool dragging;
		private EventHandler<ChangeNotice> changed;

		/// <summary>
		/// Creates the element with the given name.
		/// </summary>
		protected WPFCommand(string name)
			: base(name)
		{
		}

		/// <summary>
		/// Creates the element that shows the given model.
		/// </summary>
		protected WPFCommand(object model)
			: base(model != null ? model.ToString() : null)
		{
			this.model = model;
		}

		/// <summary>
		/// Returns the layers of the element: those its descriptor makes, in the descriptor's
		/// order, where its kind has a descriptor.
		/// </summary>
		public override global::Model.IShape[] GetElements()
		{
			global::Model.IShape[] layers = Children();
			return layers != null ? layers : base.GetElements();
		}

		/// <summary>
		/// Returns the model the element shows; null when it was made by name.
		/// </summary>
		public object GetModel()
		{
			return model;
		}

		#region Observers

		/// <summary>
		/// Adds a handler told of each change the element passes on.
		/// </summary>
		public void AddChanged(EventHandler<ChangeNotice> handler)
		{
			changed += handler;
		}

		public void RemoveChanged(EventHandler<ChangeNotice> handler)
		{
			changed -= handler;
		}

		/// <summary>
		/// Tells the observers of the element of the change.
		/// </summary>
		protected void Notify(object change)
		{
			EventHandler<ChangeNotice> handler = changed;
			if (handler != null)
			{
				handler(this, new ChangeNotice(change));
			}
		}

		#endregion

		#region View

		/// <summary>
		/// Creates the view of the element.
		/// </summary>
		protected override App.Axes.ViewBase CreateView()
		{
			return new App.Axes.ViewBase(this);
		}

		/// <summary>
		/// Returns the view of the element: its layout, made on first use.
		/// </summary>
		public App.Axes.ViewBase GetView()
		{
			return (App.Axes.ViewBase)GetLayoutCache();
		}

		/// <summary>
		/// Lays the view out again from the state of the element, and updates the element while
		/// it is being restored.
		/// </summary>
		protected void RestoreView()
		{
			restoring = true;
			try
			{
				OnRestoreState(EventArgs.Empty);
				OnUpdate(EventArgs.Empty);
			}
			finally
			{
				restoring = false;
			}
			GetView().Invalidate();
		}

		/// <summary>
		/// Returns whether the element is being restored from its state.
		/// </summary>
		protected bool IsRestoring()
		{
			return restoring;
		}

		/// <summary>
		/// Called when the element has been updated, while being restored or otherwise.
		/// </summary>
		public virtual void OnUpdate(EventArgs e)
		{
		}

		/// <summary>
		/// Lays the element out again and draws its view on its canvas.
		/// </summary>
		protected void RefreshView()
		{
			InvalidateLayout();
			OnRestoreState(EventArgs.Empty);
			OnUpdate(EventArgs.Empty);
			if (GetHost() != null)
			{
				GetView().Attach(GetHost().GetCanvas());
			}
		}

		/// <summary>
		/// Returns the adorner drawn while the element is being resized or moved; null when its
		/// kind has none.
		/// </summary>
		protected virtual AdornerBase GetAdorner()
		{
			return null;
		}

		/// <summary>
		/// Brings the element's state on screen up to date.
		/// </summary>
		protected virtual void OnRestoreState(EventArgs e)
		{
		}

		/// <summary>
		/// Lays the element's box out again.
		/// </summary>
		protected void UpdateBounds()
		{
			GetView().Invalidate();
		}

		/// <summary>
		/// Draws the adorner of the element again, where it has one.
		/// </summary>
		protected void UpdateAdorners()
		{
			GetView().SetAdorner(GetAdorner());
		}

		#endregion

		#region Box

		/// <summary>
		/// Returns the number of the points selected with the element; 1 for an element of one.
		/// </summary>
		protected virtual int GetSelectionIndex()
		{
			return 1;
		}

		/// <summary>
		/// Returns whether the element has a size of its own rather than the default one.
		/// </summary>
		protected virtual bool HasCustomSize()
		{
			return false;
		}

		protected virtual bool AllowResize()
		{
			return false;
		}

		protected virtual bool AllowMove()
		{
			return false;
		}

		/// <summary>
		/// Returns whether connections may be made to the element.
		/// </summary>
		protected virtual bool AllowConnect()
		{
			return true;
		}

		/// <summary>
		/// Gets whether the element is being dragged.
		/// </summary>
		protected bool IsDragging
		{
			get { return dragging; }
		}

		/// <summary>
		/// Starts dragging the element: its adorner is shown until the drag ends.
		/// </summary>
		protected void BeginDrag()
		{
			dragging = true;
			UpdateAdorners();
		}

		/// <summary>
		/// Ends dragging the element.
		/// </summary>
		protected void EndDrag()
		{
			dragging = false;
			GetView().SetAdorner(null);
		}

		/// <summary>
		/// Resizes the element, where its kind allows it.
		/// </summary>
		public void Resize(double width, double height)
		{
			if (AllowResize() && !IsLocked())
			{
				SetWidthHeight(width, height);
			}
		}

		/// <summary>
		/// Moves the element, where its kind allows it.
		/// </summary>
		public void MoveTo(double x, double y)
		{
			if (AllowMove() && !IsLocked())
			{
				SetPosition(x, y);
			}
		}

		/// <summary>
		/// Sets the size of the box.
		/// </summary>
		protected virtual void SetWidthHeight(double width, double height)
		{
			Rect bounds = GetBounds();
			SetBounds(new Rect(bounds.X, bounds.Y, Math.Max(0, width), Math.Max(0, height)));
			OnRestoreState(EventArgs.Empty);
			UpdateBounds();
		}

		/// <summary>
		/// Sets the position of the box.
		/// </summary>
		protected virtual void SetPosition(double x, double y)
		{
			Rect bounds = GetBounds();
			SetBounds(new Rect(x, y, bounds.Width, bounds.Height));
			OnRestoreState(EventArgs.Empty);
			UpdateBounds();
		}

		#endregion

		#region State

		/// <summary>
		/// Returns whether the element is locked against editing.
		/// </summary>
		protected new virtual bool IsLocked()
		{
			return base.IsLocked();
		}

		/// <summary>
		/// Deletes the element from its diagram.
		/// </summary>
		public void Delete()
		{
			OnDeleted(EventArgs.Empty);
		}

		/// <summary>
		/// Called when the element has been deleted: it leaves its host.
		/// </summary>
		public virtual void OnDeleted(EventArgs e)
		{
			if (GetHost() != null)
			{
				GetHost().Remove(this);
			}
		}

		/// <summary>
		/// Shows the view of the element on the canvas of the host it has been put on.
		/// </summary>
		public override void OnAttached(EventArgs e)
		{
			base.OnAttached(e);
			OnRestoreState(e);
			GetView().Attach(GetHost().GetCanvas());
		}

		/// <summary>
		/// Takes the view of the element off its canvas.
		/// </summary>
		public override void OnDetached(EventArgs e)
		{
			GetView().Detach();
			base.OnDetached(e);
		}

		public bool IsEnabled()
		{
			return enabled;
		}

		public void SetEnabled(bool value)
		{
			if (enabled != value)
			{
				enabled = value;
				OnEnabledChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Called when the element has been enabled or disabled.
		/// </summary>
		public override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			GetView().Invalidate();
		}

		protected virtual void OnEnter(EventArgs e)
		{
		}

		protected virtual void OnLeave(EventArgs e)
		{
		}

		#endregion

		/// <summary>
		/// A change an element passes on to its observers.
		/// </summary>
		public class ChangeNotice : EventArgs
		{
			private readonly object change;

			public ChangeNotice(object change)
			{
				this.change = change;
			}

			public object GetChange()
			{
				return change;
			}
		}

		/// <summary>
		/// What an element draws over itself while it is resized or moved.
		/// </summary>
		public class AdornerBase
		{
			private readonly WPFCommand element;

			public AdornerBase(WPFCommand element)
			{
				this.element = element;
			}

			public WPFCommand GetElement()
			{
				return element;
			}

			/// <summary>
			/// Draws the adorner on the canvas; disposing the result takes it off: the outline of
			/// the element's box.
			/// </summary>
			public virtual IDisposable Draw(Canvas canvas)
			{
				return new Outline(canvas, element.GetBounds());
			}

			private sealed class Outline : IDisposable
			{
				private readonly Canvas canvas;
				private readonly System.Windows.Shapes.Rectangle shape;

				public Outline(Canvas canvas, Rect bounds)
				{
					this.canvas = canvas;
					shape = new System.Windows.Shapes.Rectangle();
					shape.Width = bounds.Width;
					shape.Height = bounds.Height;
					shape.Stroke = System.Windows.SystemColors.HighlightBrush;
					shape.StrokeDashArray = new System.Windows.Media.DoubleCollection(new double[] { 3, 3 });
					Canvas.SetLeft(shape, bounds.Left);
					Canvas.SetTop(shape, bounds.Top);
					canvas.Children.Add(shape);
				}

				public void Dispose()
				{
					canvas.Children.Remove(shape);
				}
			}
		}

		/// <summary>
		/// The view of an element that shows a text.
		/// </summary>
		public class TextBaseView : App.Axes.ViewAdapter
		{
			public TextBaseView(WPFCommand element)
				: base(element)
			{
			}
		}

		/// <summary>
		/// The adorner of an element that shows a text.
		/// </summary>
		public class TextBaseAdorner : AdornerBase
		{
			public TextBaseAdorner(WPFCommand element)
				: base(element)
			{
			}
		}
	}
}
