using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using App.Arrows;
using App.Containers;

namespace StockFlow.Connectors
{
	/// <summary>
	/// An element drawn on a canvas from its models (the primary one first): it has a box, a
	/// layout of that box made by the kind of element, a context that follows which of its
	/// points is selected, and a decorator that draws its handles while it is selected.
	/// </summary>
	public abstract class ViewElement : ModelElements.IModelElement
	{
		private readonly string name;
		private readonly object[] models;
		private readonly ElementView view;
		private Rect bounds;
		private ElementLayout layout;
		private ViewDecorator decorator;
		private bool selected;

		/// <summary>
		/// Creates the element with the given name and a model of its own, 40 by 40 at the
		/// origin.
		/// </summary>
		protected ViewElement(string name)
		{
			this.name = name;
			models = new object[] { new ElementModel() };
			bounds = new Rect(0, 0, 40, 40);
			view = new ElementView(this);
		}

		/// <summary>
		/// Returns the name of the element.
		/// </summary>
		public string GetName()
		{
			return name;
		}

		/// <summary>
		/// Returns the models of the element, the primary one first.
		/// </summary>
		public object[] GetModels()
		{
			return models;
		}

		/// <summary>
		/// Returns the model of the element's primary point.
		/// </summary>
		public virtual ElementModel GetPrimaryPoint()
		{
			return (ElementModel)models[0];
		}

		#region Box

		/// <summary>
		/// Returns the box of the element.
		/// </summary>
		public Rect GetBounds()
		{
			return bounds;
		}

		/// <summary>
		/// Moves and resizes the element; it is laid out and drawn again.
		/// </summary>
		public void SetBounds(Rect value)
		{
			if (bounds != value)
			{
				bounds = value;
				view.Relayout();
			}
		}

		public double GetLeft()
		{
			return bounds.Left;
		}

		public double GetTop()
		{
			return bounds.Top;
		}

		public double GetRight()
		{
			return bounds.Right;
		}

		public double GetBottom()
		{
			return bounds.Bottom;
		}

		public double GetCenterX()
		{
			return bounds.Left + bounds.Width / 2;
		}

		#endregion

		#region Layout, context, view

		/// <summary>
		/// Creates the layout of the element's box.
		/// </summary>
		protected virtual ElementLayout CreateAdornerContext()
		{
			return new ViewLayout(this);
		}

		/// <summary>
		/// Returns the layout of the element, made on first use.
		/// </summary>
		public ElementLayout GetLayout()
		{
			if (layout == null)
			{
				layout = CreateAdornerContext();
			}
			return layout;
		}

		/// <summary>
		/// Creates the context of the element; null when it is edited in none.
		/// </summary>
		protected virtual ElementContexts.IElementContext CreateContext()
		{
			return null;
		}

		/// <summary>
		/// Returns the context the element is edited in now.
		/// </summary>
		public ElementContexts.IElementContext GetContext()
		{
			return CreateContext();
		}

		/// <summary>
		/// Creates the decorator that draws the element's handles.
		/// </summary>
		protected virtual ViewDecorator CreateDecorator()
		{
			return new ViewDecorator(this);
		}

		/// <summary>
		/// Returns the decorator of the element, made on first use.
		/// </summary>
		public ViewDecorator GetDecorator()
		{
			if (decorator == null)
			{
				decorator = CreateDecorator();
			}
			return decorator;
		}

		/// <summary>
		/// Returns the view of the element on its canvas.
		/// </summary>
		public ElementView GetView()
		{
			return view;
		}

		/// <summary>
		/// Returns what presents the element: its view.
		/// </summary>
		public ElementView GetPresenter()
		{
			return view;
		}

		#endregion

		#region Selection

		/// <summary>
		/// Returns whether the element is selected.
		/// </summary>
		public bool IsSelected()
		{
			return selected;
		}

		/// <summary>
		/// Selects the element.
		/// </summary>
		public void Select()
		{
			if (!selected)
			{
				selected = true;
				OnSelected(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Deselects the element.
		/// </summary>
		public void Deselect()
		{
			if (selected)
			{
				selected = false;
				OnDeselected(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Called when the element has been selected.
		/// </summary>
		protected virtual void OnSelected(EventArgs args)
		{
		}

		/// <summary>
		/// Called when the element has been deselected.
		/// </summary>
		protected virtual void OnDeselected(EventArgs args)
		{
		}

		#endregion

		/// <summary>
		/// The view of an element on a canvas: it lays the element out again and draws its
		/// decorations.
		/// </summary>
		public sealed class ElementView
		{
			private readonly ViewElement element;
			private Canvas canvas;
			private IDisposable drawn;

			internal ElementView(ViewElement element)
			{
				this.element = element;
			}

			/// <summary>
			/// Shows the element on the canvas.
			/// </summary>
			public void Attach(Canvas value)
			{
				canvas = value;
				Refresh();
			}

			/// <summary>
			/// Takes the element's decorations off its canvas.
			/// </summary>
			public void Detach()
			{
				Clear();
				canvas = null;
			}

			/// <summary>
			/// Lays the element out again and draws it.
			/// </summary>
			public void Relayout()
			{
				if (element.layout != null)
				{
					element.layout.InvalidateBounds();
				}
				Refresh();
			}

			/// <summary>
			/// Draws the element again.
			/// </summary>
			public void Invalidate()
			{
				Refresh();
			}

			/// <summary>
			/// Draws the element's decorations again: its handles while it is selected.
			/// </summary>
			public void Refresh()
			{
				Clear();
				if (canvas != null && element.IsSelected())
				{
					drawn = element.GetDecorator().Draw(canvas);
				}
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

		/// <summary>
		/// The layout of an element's box: each edge as the element computes it.
		/// </summary>
		protected class ViewLayout : ElementLayout
		{
			private readonly ViewElement element;

			public ViewLayout(ViewElement element)
			{
				this.element = element;
			}

			protected virtual int ComputeLeft()
			{
				return (int)element.GetLeft();
			}

			protected virtual int ComputeTop()
			{
				return (int)element.GetTop();
			}

			protected virtual int ComputeRight()
			{
				return (int)element.GetRight();
			}

			protected virtual int ComputeBottom()
			{
				return (int)element.GetBottom();
			}

			protected override Rect ComputeBounds()
			{
				int left = ComputeLeft();
				int top = ComputeTop();
				return new Rect(left, top, Math.Max(0, ComputeRight() - left), Math.Max(0, ComputeBottom() - top));
			}
		}

		/// <summary>
		/// Draws the handles of an element: its outline with a corner at each end.
		/// </summary>
		public class ViewDecorator
		{
			private readonly ViewElement element;

			public ViewDecorator(ViewElement element)
			{
				this.element = element;
			}

			/// <summary>
			/// Draws the decorations on the canvas; disposing the result takes them off.
			/// </summary>
			public virtual IDisposable Draw(Canvas canvas)
			{
				return new Drawing(canvas, new Shape[] { CreateShape(element) });
			}

			/// <summary>
			/// Creates the outline of the element's box.
			/// </summary>
			protected static Shape CreateShape(ViewElement element)
			{
				Rect bounds = element.GetLayout().GetBounds();
				Rectangle outline = new Rectangle();
				outline.Width = bounds.Width;
				outline.Height = bounds.Height;
				outline.Stroke = SystemColors.HighlightBrush;
				outline.StrokeDashArray = new DoubleCollection(new double[] { 3, 3 });
				Canvas.SetLeft(outline, bounds.Left);
				Canvas.SetTop(outline, bounds.Top);
				return outline;
			}

			/// <summary>
			/// Creates a corner handle through the three points.
			/// </summary>
			protected static Shape CreateCorner(ViewElement element,
				double x1, double y1, double x2, double y2, double x3, double y3)
			{
				Polyline corner = new Polyline();
				corner.Points.Add(new Point(x1, y1));
				corner.Points.Add(new Point(x2, y2));
				corner.Points.Add(new Point(x3, y3));
				corner.Stroke = SystemColors.HighlightBrush;
				corner.StrokeThickness = 1;
				return corner;
			}

			/// <summary>
			/// Shapes put on a canvas, taken off when disposed.
			/// </summary>
			protected sealed class Drawing : IDisposable
			{
				private readonly Canvas canvas;
				private readonly List<Shape> shapes;

				public Drawing(Canvas canvas, IEnumerable<Shape> shapes)
				{
					this.canvas = canvas;
					this.shapes = new List<Shape>();
					foreach (Shape shape in shapes)
					{
						if (shape != null)
						{
							canvas.Children.Add(shape);
							this.shapes.Add(shape);
						}
					}
				}

				public void Dispose()
				{
					foreach (Shape shape in shapes)
					{
						canvas.Children.Remove(shape);
					}
					shapes.Clear();
				}
			}
		}
	}
}
