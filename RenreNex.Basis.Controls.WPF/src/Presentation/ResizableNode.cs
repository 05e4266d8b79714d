using System;
using System.Windows.Controls;
using System.Windows.Shapes;
using App.Axes;
using App.Layout;
using App.Panels;
using App.Series;
using Flows;
using Model;

namespace Presentation
{
	// Describes a node whose size can be changed with handles.
	public abstract partial class ResizableNode
		: ResizableBase
	{
		// The cached handler.
		private INodeDecorator handler;

		// The cached extended handler.
		private INodeDecorator extendedHandler;

		// Create a layout.
		protected override LayoutAdapter CreateLayout()
		{
			// The layout pads each side by half the handle size so the corner handles fit inside
			// the bounds.
			return new ResizableNodeBounds(this);
		}

		// Create a new instance.
		protected ResizableNode(string id)
			: base(id)
		{
			// Every change of the shape element is routed to HandleModeChanged, so a Placement
			// value it does not list throws from inside the change notification.
			Data.AddAfterChange(new ScrollHandler(this.OnElementChanged));
		}

		// Process the event when the node has been changed.
		protected virtual void HandleModeChanged(Placement change)
		{
			// Changes of the outline, its width, rotation, orientation or text need new bounds,
			// while border and fill changes only need a repaint.
			switch (change)
			{
				case Placement.Shape:
				case Placement.BorderWidth:
				case Placement.Rotation:
				case Placement.Orientation:
				case Placement.Expression:
				case Placement.LabelExpression:
					GetLayoutCache().InvalidateBounds();
					break;
				case Placement.Bordered:
				case Placement.Filled:
				case Placement.BorderBrush:
				case Placement.BorderDash:
				case Placement.FillBrush:
				case Placement.FillOpacity:
					GetRenderCache().InvalidateRendering();
					break;
				default:
					// Any Placement not listed here throws, so a new Placement value has to be
					// added to one of the two groups.
					throw new NotSupportedException();
			}
		}

		// Handle an element change.
		private void OnElementChanged(ShapeElement element, Placement change)
		{
			HandleModeChanged(change);
		}

		// Represents the orientation of node.
		public Margin Orientation
		{
			get
			{
				// The orientation is kept as the element's shape value, so it has no field of its
				// own.
				return Data.GetShape();
			}
			set
			{
				Data.SetShape(value);
			}
		}

		// Determines whether the node snaps.
		public bool Snapping
		{
			get
			{
				// Snapping is kept in the element's bordered flag.
				return Data.GetBordered();
			}
			set
			{
				Data.SetBordered(value);
			}
		}

		// Specifies the size of handles.
		public int HandleSize
		{
			get
			{
				// The handle size is the element's border width; the layout adds half of it to
				// each side.
				return Data.GetBorderWidth();
			}
			set
			{
				Data.SetBorderWidth(value);
			}
		}

		// Determines whether the node is selected.
		public bool Selected
		{
			get
			{
				// Selection is kept in the element's filled flag, so setting it raises a change on
				// the element.
				return Data.GetFilled();
			}
			set
			{
				Data.SetFilled(value);
			}
		}

		// Return the handler.
		private INodeDecorator Handler
		{
			get
			{
				// The handler is created on first use and then reused for the life of the node.
				if (handler == null)
				{
					handler = new ResizableNodeHandler(this);
				}
				return handler;
			}
		}

		// Return the extended handler.
		private INodeDecorator ExtendedHandler
		{
			get
			{
				// The extended handler is created on first use and then reused.
				if (extendedHandler == null)
				{
					extendedHandler = new ResizableNodeHandlerExtended(this);
				}
				return extendedHandler;
			}
		}

		// Return the decorator by the orientation.
		protected override INodeDecorator Decorator
		{
			get
			{
				// Only Normal and Extended orientations have a decorator; any other shape value
				// throws here.
				switch (Data.GetShape())
				{
					case Margin.Rectangle:
						return Handler;
					case Margin.Ellipse:
						return ExtendedHandler;
					default:
						throw new InvalidOperationException();
				}
			}
		}

		// Handle the event when the size has changed.
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			// A change of size moves the corner handles, so the rendering is redrawn.
			GetRenderCache().InvalidateRendering();
		}

		// Handle the event when the layout has been updated.
		protected override void OnLayoutUpdated(EventArgs e)
		{
			base.OnLayoutUpdated(e);
			// The handles are drawn from the layout edges, so any layout update redraws them.
			GetRenderCache().InvalidateRendering();
		}

		// Describe the bounds of resizable node.
		protected class ResizableNodeBounds
			: BaseLayoutAdapter
		{
			// The node.
			private readonly ResizableNode node;

			// Create a new instance.
			public ResizableNodeBounds(ResizableNode node)
				: base(node)
			{
				this.node = node;
			}

			// Override the bounds.
			protected override int GetLeftOffset()
			{
				// Integer division drops the odd pixel; a handle size of 5 adds 2 to the left
				// offset.
				return base.GetLeftOffset() + node.HandleSize / 2;
			}

			// Override the bounds.
			protected override int GetTopOffset()
			{
				// A handle size of 5 adds 2 to the top offset.
				return base.GetTopOffset() + node.HandleSize / 2;
			}

			// Override the bounds.
			protected override int GetRightOffset()
			{
				// A handle size of 5 adds 2 to the right offset.
				return base.GetRightOffset() + node.HandleSize / 2;
			}

			// Override the bounds.
			protected override int GetBottomOffset()
			{
				// A handle size of 5 adds 2 to the bottom offset.
				return base.GetBottomOffset() + node.HandleSize / 2;
			}
		}

		// Draws the resize handles of node.
		protected partial class ResizeHandleDecorator
			: BaseOverlay
		{
			// The node.
			private readonly ResizableNode referenceNode;

			// Create a new instance.
			public ResizeHandleDecorator(ResizableNode node)
				: base(node)
			{
				referenceNode = node;
			}

			// Get the corner handles to draw.
			private IDisposable DrawCornerHandles(Canvas panel)
			{
				// The caller owns the result; disposing it removes the four corner shapes from the
				// panel.
				return new CornerHandlesAttachment(referenceNode, panel);
			}

			// Get the single handle to draw.
			private IDisposable DrawSingleHandle(Canvas panel)
			{
				// Disposing the result removes the handle shape from the panel.
				return new SingleHandleAttachment(referenceNode, panel);
			}

			// Get the other single handle to draw.
			private IDisposable DrawOtherHandle(Canvas panel)
			{
				// This builds the same kind of single handle as DrawSingleHandle.
				return new SingleHandleAttachment(referenceNode, panel);
			}

			// Represents a single handle drawing.
			private partial class SingleHandleAttachment
				: IDisposable
			{
				// The node.
				private readonly ResizableNode referenceNode;

				// The panel.
				private readonly Canvas targetPanel;

				// The shape.
				private readonly Shape shape;

				// Create a new instance.
				public SingleHandleAttachment(ResizableNode node, Canvas panel)
				{
					referenceNode = node;
					targetPanel = panel;
					shape = CreateShape(node);
					// CreateShape may give null, in which case nothing is added to the panel and
					// Dispose has nothing to remove.
					if (shape != null)
					{
						panel.Children.Add(shape);
					}
				}

				// Remove the shape from the panel.
				public void Dispose()
				{
					if (shape != null)
					{
						// The shape is only removed from the panel it was added to.
						targetPanel.Children.Remove(shape);
					}
				}
			}

			// Represents a corner handles drawing.
			private partial class CornerHandlesAttachment
				: IDisposable
			{
				// The node.
				private readonly ResizableNode referenceNode;

				// The panel.
				private readonly Canvas targetPanel;

				// The shapes.
				private readonly Shape shape1;
				private readonly Shape shape2;
				private readonly Shape shape3;
				private readonly Shape shape4;

				// Create a new instance.
				public CornerHandlesAttachment(ResizableNode node, Canvas panel)
				{
					referenceNode = node;
					targetPanel = panel;
					shape1 = CreateBottomRight(node);
					shape2 = CreateBottomLeft(node);
					shape3 = CreateTopLeft(node);
					shape4 = CreateTopRight(node);
					// The four shapes are added in the same order they were created, and Dispose
					// removes them in that order.
					panel.Children.Add(shape1);
					panel.Children.Add(shape2);
					panel.Children.Add(shape3);
					panel.Children.Add(shape4);
				}

				// Remove the shapes from the panel.
				public void Dispose()
				{
					targetPanel.Children.Remove(shape1);
					targetPanel.Children.Remove(shape2);
					targetPanel.Children.Remove(shape3);
					targetPanel.Children.Remove(shape4);
				}

				// Create a shape.
				private static Shape CreateBottomRight(ResizableNode node)
				{
					// This is a right triangle 5 units on a side with its corner at the right
					// edge; a right edge at 100 spans x from 95 to 100.
					return CreateTriangle(node,
						node.GetRightEdge(), node.GetBaseSpacing() - 5.0,
						node.GetRightEdge() - 5.0, node.GetBaseSpacing() - 5.0,
						node.GetRightEdge() - 5.0, node.GetBaseSpacing());
				}

				// Create a shape.
				private static Shape CreateBottomLeft(ResizableNode node)
				{
					// The bottom-left triangle mirrors the bottom-right one and spans x from the
					// left edge to 5 units inside it.
					return CreateTriangle(node,
						node.GetLeftEdge() + 5.0, node.GetBaseSpacing(),
						node.GetLeftEdge() + 5.0, node.GetBaseSpacing() - 5.0,
						node.GetLeftEdge(), node.GetBaseSpacing() - 5.0);
				}

				// Create a shape.
				private static Shape CreateTopLeft(ResizableNode node)
				{
					// The top triangles reach 5 units down from the extended spacing, while the
					// bottom triangles reach 5 units up from the base spacing.
					return CreateTriangle(node,
						node.GetLeftEdge() + 5.0, node.GetExtendedSpacing(),
						node.GetLeftEdge() + 5.0, node.GetExtendedSpacing() + 5.0,
						node.GetLeftEdge(), node.GetExtendedSpacing() + 5.0);
				}

				// Create a shape.
				private static Shape CreateTopRight(ResizableNode node)
				{
					// The top-right triangle spans x from 5 units inside the right edge to the
					// right edge.
					return CreateTriangle(node,
						node.GetRightEdge() - 5.0, node.GetExtendedSpacing(),
						node.GetRightEdge() - 5.0, node.GetExtendedSpacing() + 5.0,
						node.GetRightEdge(), node.GetExtendedSpacing() + 5.0);
				}
			}
		}

		// Represents an adapter bound to the node.
		protected class ResizableNodeAdapter
			: INodeDecorator
		{
			// The owner.
			private readonly ResizableNode owner;

			// Return the owner.
			protected ResizableNode Owner
			{
				get
				{
					return owner;
				}
			}

			// Create a new instance.
			internal ResizableNodeAdapter(ResizableNode node)
			{
				owner = node;
			}
		}

		// Represents the handler of node.
		protected class ResizableNodeHandler
			: ResizableNodeAdapter, IResizeDecorator
		{
			// Create a new instance.
			public ResizableNodeHandler(ResizableNode node)
				: base(node)
			{
			}
		}

		// Represents the extended handler of node.
		protected class ResizableNodeHandlerExtended
			: ResizableNodeHandler, IExtendedResizeDecorator
		{
			// Create a new instance.
			public ResizableNodeHandlerExtended(ResizableNode node)
				: base(node)
			{
			}
		}
	}
}
