/*
 * Diagram node base that exposes shape and label changed events through add and remove methods and
 * protected virtual raisers. Its view state reports layer 4. A nested factory creates a disposable
 * adornment made of a line and an arrow polyline. Both shapes are placed inside the node's bounds,
 * inset by half the stroke, and oriented by the style's direction. Disposing the adornment removes
 * whichever of the two shapes exist from the canvas.
 */
using System;
using System.Windows.Controls;
using System.Windows.Shapes;

using App.Arrows;
using App.Boundaries;
using Variables;

namespace Nodes {
	public abstract partial class DiagramNodeBase : ShapeNode {
		protected override ShapeViewBase CreateModel () {
			return new DiagramNodeBase.DiagramNodeState (this);
		}

		/// <summary>
		/// Has the EventHandler signature so it can be attached to change events; the sender and
		/// args are ignored.
		/// </summary>
		private void OnShapeInvalidated (object sender, EventArgs args) {
			this.GetShape ().Invalidate ();
		}

		public NodeStyle GetStyle () {
			return this.style;
		}

		public void AddShapeChanged (EventHandler handler) {
			this.shapeChanged += handler;
		}

		public void RemoveShapeChanged (EventHandler handler) {
			this.shapeChanged -= handler;
		}

		public void AddLabelChanged (EventHandler handler) {
			this.labelChanged += handler;
		}

		public void RemoveLabelChanged (EventHandler handler) {
			this.labelChanged -= handler;
		}

		/// <summary>
		/// Copies the event to a local before the null check, so a concurrent unsubscribe can't
		/// cause a call on null.
		/// </summary>
		protected virtual void RaiseShapeChanged (EventArgs args) {
			var handler = this.shapeChanged;
			if (handler != null) {
				handler (this, args);
			}
		}

		protected virtual void RaiseLabelChanged (EventArgs args) {
			var handler = this.labelChanged;
			if (handler != null) {
				handler (this, args);
			}
		}

		public override void OnActivate (EventArgs args) {
			base.OnActivate (args);
			// Reads the layer index only after base activation has run.
			this.layerIndex = base.GetLayerIndex ();
		}

		private event EventHandler shapeChanged;

		private event EventHandler labelChanged;

		protected class DiagramNodeState : GraphicElement.OffsetLayout {
			private readonly DiagramNodeBase node;

			private static int layerIndex;

			public DiagramNodeState (DiagramNodeBase node) : base (node) {
				this.node = node;
			}

			public override int GetLayerIndex () {
				return DiagramNodeState.layerIndex;
			}

			/// <summary>
			/// Every diagram node view reports layer 4.
			/// </summary>
			static DiagramNodeState () {
				DiagramNodeState.layerIndex = 4;
			}
		}

		protected partial class DiagramNodeShapeFactory : GraphicElement.HandleDecorator {
			private readonly DiagramNodeBase node;

			public DiagramNodeShapeFactory (DiagramNodeBase node) : base (node) {
				this.node = node;
			}

			/// <summary>
			/// The caller gets only IDisposable back; disposing it is how the shapes leave the
			/// canvas.
			/// </summary>
			private IDisposable CreateAdornment (Canvas canvas) {
				return new DiagramNodeBase.DiagramNodeShapeFactory.ShapeAdornment (this.node, canvas);
			}

			private partial class ShapeAdornment : IDisposable {
				public void Dispose () {
					// Each shape is removed only if it was created, so a null shape is skipped.
					if (this.lineShape != null) {
						this.canvas.Children.Remove (this.lineShape);
					}
					if (this.arrowShape != null) {
						this.canvas.Children.Remove (this.arrowShape);
					}
				}

				private static Shape CreateLine (DiagramNodeBase node) {
					// Insets the box by half the stroke on each side. Worked: left 0, right 100,
					// stroke 2 give inset 1, left 1, width 98. For Left or Right, the line then
					// runs at mid height from x 25.5 to 74.5. Both directions in each axis give
					// the same line; only the arrow differs. A direction not listed leaves every
					// coordinate 0.
					double inset = 0.5 * node.GetShapeLayer ().GetStrokeThickness ();
					double left = node.GetLeft () + inset;
					double top = node.GetTop () + inset;
					double width = node.GetRight () - left - inset;
					// Width and height are measured to the right and bottom edges, so the overlay
					// box covers the full bounds.
					double height = node.GetBottom () - top - inset;

					double startX = 0, startY = 0, endX = 0, endY = 0;

					switch (node.GetStyle ().GetDirection ()) {
					case ArrowDirection.Left:
					case ArrowDirection.Right:
						startX = left + 0.25 * width;
						startY = top + 0.5 * height;
						endX = left + 0.75 * width;
						endY = top + 0.5 * height;
						break;
					case ArrowDirection.Up:
					case ArrowDirection.Down:
						startX = left + 0.5 * width;
						startY = top + 0.25 * height;
						endX = left + 0.5 * width;
						endY = top + 0.75 * height;
						break;
					}

					return DiagramNodeBase.DiagramNodeShapeFactory.ShapeAdornment.CreatePolyline (node, new global::System.Windows.Point[] {
						new global::System.Windows.Point (startX, startY),
						new global::System.Windows.Point (endX, endY)
						});
				}

				/// <summary>
				/// Builds a three-point chevron. The outer points sit a quarter of the size either
				/// side of the centre line, and the tip sits a quarter in from the edge it points
				/// to, meeting the line's end. Worked for Right with an inset box of left 1, top 1,
				/// width 98, height 48: the points are (50, 13), tip (74.5, 25) and (50, 37).
				/// </summary>
				private static Shape CreateArrow (DiagramNodeBase node) {
					var inset = 0.5 * node.GetShapeLayer ().GetStrokeThickness ();
					var left = node.GetLeft () + inset;
					var top = node.GetTop () + inset;
					var width = node.GetRight () - left - inset;
					var height = node.GetBottom () - top - inset;

					double startX = 0, startY = 0, endX = 0, endY = 0, arrowX = 0, arrowY = 0;

					switch (node.GetStyle ().GetDirection ()) {
					case ArrowDirection.Left:
						startX = left + 0.5 * width;
						startY = top + 0.5 * height - 0.25 * height;
						endX = left + 0.25 * width;
						endY = top + 0.5 * height;
						arrowX = left + 0.5 * width;
						arrowY = top + 0.5 * height + 0.25 * height;
						break;
					case ArrowDirection.Right:
						startX = left + 0.5 * width;
						startY = top + 0.5 * height - 0.25 * height;
						endX = left + 0.75 * width;
						endY = top + 0.5 * height;
						arrowX = left + 0.5 * width;
						arrowY = top + 0.5 * height + 0.25 * height;
						break;
					case ArrowDirection.Up:
						startX = left + 0.5 * width - 0.25 * width;
						startY = top + 0.5 * height;
						endX = left + 0.5 * width;
						endY = top + 0.25 * height;
						arrowX = left + 0.5 * width + 0.25 * width;
						arrowY = top + 0.5 * height;
						break;
					case ArrowDirection.Down:
						startX = left + 0.5 * width - 0.25 * width;
						startY = top + 0.5 * height;
						endX = left + 0.5 * width;
						endY = top + 0.75 * height;
						arrowX = left + 0.5 * width + 0.25 * width;
						arrowY = top + 0.5 * height;
						break;
					}

					return DiagramNodeBase.DiagramNodeShapeFactory.ShapeAdornment.CreatePolyline (node, new global::System.Windows.Point[] {
						new global::System.Windows.Point (startX, startY),
						new global::System.Windows.Point (endX, endY),
						new global::System.Windows.Point (arrowX, arrowY)
						});
				}
			}
		}
	}
}
