using System;
using App.Diagrams.Bases;
using App.Diagrams.Links;
using App.Selection;
using Modifications;

namespace ShapeRendering
{
	/// <summary>
	/// An element with a shape and a label: its first layer is the shape, its second the label.
	/// A change of the shape is a change of its mode; the box is fitted to the label when it is
	/// drawn on a diagram.
	/// </summary>
	public abstract class GraphicSelfConnectedControl : GraphicInterfaceControl
	{
		private readonly LayoutSettings labelInterface;
		private ViewHandle handle;
		private bool isTextVisible = true;

		protected GraphicSelfConnectedControl(string name) : base(name)
		{
			ShapeLayer shape = new ShapeLayer();
			LabelLayer label = new LabelLayer();
			Children.Add(shape);
			Children.Add(label);
			labelInterface = new LayoutSettings(label);
			shape.AddChangedHandler(new SourceHandler(OnShapeLayerChanged));
		}

		/// <summary>
		/// The settings of the label.
		/// </summary>
		protected LayoutSettings LabelInterface
		{
			get { return labelInterface; }
		}

		/// <summary>
		/// The label layer.
		/// </summary>
		protected LabelLayer LabelText
		{
			get { return labelInterface.Label; }
		}

		/// <summary>
		/// Whether the label is shown.
		/// </summary>
		protected bool IsTextVisible
		{
			get { return isTextVisible; }
		}

		/// <summary>
		/// Whether the label is being edited.
		/// </summary>
		protected virtual bool HasFocus
		{
			get { return false; }
		}

		/// <summary>
		/// Whether the element keeps its size.
		/// </summary>
		protected virtual bool HasFixedSize()
		{
			return true;
		}

		/// <summary>
		/// The view that edits the element on the canvas; made on first use.
		/// </summary>
		public ViewHandle GetHandle()
		{
			if (handle == null)
			{
				handle = CreateHandle();
			}
			return handle;
		}

		protected virtual ViewHandle CreateHandle()
		{
			return new ViewAdapterBase(this);
		}

		/// <summary>
		/// Fits the height of the box to the lines of the label.
		/// </summary>
		protected void ComputeAverage()
		{
			if (LabelText.HasLines)
			{
				double height = LabelText.LineCount * TextLayer.LineHeight;
				if (((global::Adapters.ValueSource)this).GetValue() < height)
				{
					SetValue(height);
				}
			}
		}

		protected virtual void OnModeChanged(GridKind kind)
		{
		}

		private void OnShapeLayerChanged(ShapeLayer layer, GridKind kind)
		{
			OnModeChanged(kind);
		}

		public override void OnAttach()
		{
			base.OnAttach();
			OnAttachedRender(EventArgs.Empty);
		}

		public override void OnDetach()
		{
			base.OnDetach();
			OnDetachedRender(EventArgs.Empty);
		}

		/// <summary>
		/// The element was put on a diagram and is drawn.
		/// </summary>
		public virtual void OnAttachedRender(EventArgs e)
		{
			InterfaceView.Invalidate();
		}

		/// <summary>
		/// The element was taken off its diagram.
		/// </summary>
		public virtual void OnDetachedRender(EventArgs e)
		{
			InterfaceView.Invalidate();
		}

		/// <summary>
		/// The view that edits the element on the canvas: what the user may do to it.
		/// </summary>
		public class ViewAdapterBase : ViewAdapter
		{
			private readonly GraphicSelfConnectedControl owner;

			public ViewAdapterBase(GraphicSelfConnectedControl owner) : base(owner)
			{
				this.owner = owner;
			}

			protected virtual bool AllowsHorizontalResize
			{
				get { return !owner.HasFixedSize(); }
			}

			protected virtual bool AllowsVerticalResize
			{
				get { return !owner.HasFixedSize(); }
			}

			protected virtual bool AllowsHorizontalMove
			{
				get { return owner.CanMove; }
			}

			protected virtual bool AllowsVerticalMove
			{
				get { return owner.CanMove; }
			}

			protected virtual bool AllowsDiagonalResize
			{
				get { return !owner.HasFixedSize(); }
			}

			protected virtual bool AllowsDiagonalMove
			{
				get { return owner.CanMove; }
			}

			protected virtual bool AllowsEdgeResize
			{
				get { return !owner.HasFixedSize(); }
			}

			protected virtual bool AllowsEdgeMove
			{
				get { return owner.CanMove; }
			}
		}
	}
}
