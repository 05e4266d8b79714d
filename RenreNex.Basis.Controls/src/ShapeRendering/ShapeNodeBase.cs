using System;
using App.Diagrams.Links;
using Modifications;

namespace ShapeRendering
{
	/// <summary>
	/// A node drawn as a shape: its first layer is the shape layer, its view is the adorner that
	/// draws the shape and its handles, and its box is its range (left and top, right and
	/// bottom).
	/// </summary>
	public abstract class ShapeNodeBase : ElementModifyControl
	{
		private ViewHandle view;
		private ShapeLayout layout;

		protected ShapeNodeBase(string name) : base(name)
		{
			Children.Add(new ShapeLayer());
		}

		public double Left
		{
			get { return GetStart(); }
		}

		public double Top
		{
			get { return GetPosition(); }
		}

		public double Right
		{
			get { return GetMinimum(); }
		}

		public double Bottom
		{
			get { return GetMaximum(); }
		}

		/// <summary>
		/// The shape layer that holds the state of the shape.
		/// </summary>
		public virtual ShapeLayer GetState()
		{
			return (ShapeLayer)Children[0];
		}

		/// <summary>
		/// The view that draws the shape and its handles; made on first use.
		/// </summary>
		protected ViewHandle GetView()
		{
			if (view == null)
			{
				view = CreateAdorner();
			}
			return view;
		}

		/// <summary>
		/// The layout of the handles of the shape.
		/// </summary>
		protected ShapeLayout GetLayout()
		{
			if (layout == null)
			{
				layout = new ShapeLayout(this);
			}
			return layout;
		}

		/// <summary>
		/// Create the view that draws the shape.
		/// </summary>
		protected virtual ViewHandle CreateAdorner()
		{
			return new ShapeView(this);
		}

		/// <summary>
		/// The handles that edit the shape, or null when it has none.
		/// </summary>
		protected virtual IHandleSet GetHandleSet()
		{
			return null;
		}

		/// <summary>
		/// Lays the shape out: the handles are taken again and the shape drawn again.
		/// </summary>
		public void Layout()
		{
			GetLayout().Rebuild();
			OnAfterLayout(EventArgs.Empty);
		}

		/// <summary>
		/// Draws the shape.
		/// </summary>
		public void Render()
		{
			GetView().Redraw();
			OnAfterRender(EventArgs.Empty);
		}

		protected virtual void OnAfterLayout(EventArgs e)
		{
		}

		protected virtual void OnAfterRender(EventArgs e)
		{
		}

		/// <summary>
		/// The handles of a shape as last laid out.
		/// </summary>
		protected class ShapeLayout
		{
			private readonly ShapeNodeBase owner;
			private IHandleSet handles;

			public ShapeLayout(ShapeNodeBase owner)
			{
				this.owner = owner;
			}

			public IHandleSet Handles
			{
				get { return handles; }
			}

			/// <summary>
			/// Takes the handles of the shape again and marks the shape to be drawn again.
			/// </summary>
			public void Rebuild()
			{
				handles = owner.GetHandleSet();
				owner.GetView().Invalidate();
			}
		}
	}

	/// <summary>
	/// The handles that edit a shape.
	/// </summary>
	public interface IHandleSet
	{
	}

	/// <summary>
	/// The handles that resize a shape.
	/// </summary>
	public interface IResizeHandles : IHandleSet
	{
	}

	/// <summary>
	/// The handles that reshape a shape point by point.
	/// </summary>
	public interface IReshapeHandles : IHandleSet
	{
	}

	/// <summary>
	/// The view of a shape: its bounds on the canvas, widened on each side by the offsets.
	/// </summary>
	public class ShapeView : ViewHandle
	{
		private readonly ShapeNodeBase shape;

		public ShapeView(ShapeNodeBase shape) : base(shape)
		{
			this.shape = shape;
		}

		protected virtual int LeftOffset
		{
			get { return 0; }
		}

		protected virtual int TopOffset
		{
			get { return 0; }
		}

		protected virtual int RightOffset
		{
			get { return 0; }
		}

		protected virtual int BottomOffset
		{
			get { return 0; }
		}

		/// <summary>
		/// The bounds of the view.
		/// </summary>
		public Avalonia.Rect GetBounds()
		{
			double left = shape.Left - LeftOffset;
			double top = shape.Top - TopOffset;
			return new Avalonia.Rect(left, top, shape.Right + RightOffset - left, shape.Bottom + BottomOffset - top);
		}
	}

	/// <summary>
	/// The view that adapts a shape to the canvas.
	/// </summary>
	public class ShapeViewAdapter : ViewAdapter
	{
		public ShapeViewAdapter(ShapeNodeBase shape) : base(shape)
		{
		}
	}
}
