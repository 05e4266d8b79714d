/*
 * A shape model supplies a priority-1 binding, a lazily created view factory, and an overlay that
 * draws two crossing lines on an Avalonia canvas. The overlay adds its lines to the canvas when
 * constructed and removes the same line objects when disposed. Both lines run through the centre
 * of the shape's bounds along opposite 45-degree diagonals. Their lengths depend on the primary
 * channel's value.
 */
namespace RefNodes {

public abstract partial class CanvasShapeBase: App.Shapes.ShapeModel {

		public CanvasShapeBase(string name):
			base(name) {
		}

		protected override Core.Binding CreateBinding() {
			return new ShapeBinding(this);
		}

		/// <summary>
		/// The factory is created on the first request and reused after that.
		/// </summary>
		protected override App.Drawing.ViewFactory GetViewFactory() {
			if (viewFactory==null) {
				viewFactory = new ShapeViewFactory(this);
			}
			return viewFactory;
		}

		protected partial class ShapeBinding: App.Shapes.ShapeItem.ItemBinding {

			public ShapeBinding(CanvasShapeBase owner):
				base(owner) {

				this.shape = owner;
			}

			public override int GetPriority() {
				return priority;
			}

			/// <summary>
			/// priority is a static field, set once to 1 and shared by every ShapeBinding.
			/// </summary>
			static ShapeBinding() {
				priority = 1;
			}

		}

		protected partial class CanvasOverlayBinding: App.Shapes.ShapeItem.OverlayBinding {

			public CanvasOverlayBinding(CanvasShapeBase owner):
				base(owner) {

				shape = owner;
			}

			private System.IDisposable CreateOverlay(Avalonia.Controls.Canvas canvas) {
				return new CanvasOverlayBinding.CanvasOverlay(shape, canvas);
			}

			private partial class CanvasOverlay: System.IDisposable {

				public CanvasOverlay(CanvasShapeBase owner, Avalonia.Controls.Canvas target) {
					shape = owner;
					canvas = target;
					firstLine = CreateFirstLine(owner);
					secondLine = CreateSecondLine(owner);
					if (firstLine!=null) {
						target.Children.Add(firstLine);
					}
					if (secondLine!=null) {
						target.Children.Add(secondLine);
					}
				}

				/// <summary>
				/// Removes the same line instances the constructor added. A line that was null at
				/// construction is skipped.
				/// </summary>
				public void Dispose() {
					if (firstLine!=null) {
						canvas.Children.Remove(firstLine);
					}
					if (secondLine!=null) {
						canvas.Children.Remove(secondLine);
					}
				}

				/// <summary>
				/// Each radius is half the size plus a quarter of the primary value. Example:
				/// bounds 0 to 100 on both axes and value 20 give radius 50 + 5 = 55, so the line
				/// runs from about (88.9, 88.9) to (11.1, 11.1) through (50, 50).
				/// </summary>
				private static Avalonia.Controls.Shapes.Shape CreateFirstLine(CanvasShapeBase owner) {
					double left = owner.GetLeft();
					double top = owner.GetTop();
					double width = owner.GetRight() - left;
					double height = owner.GetBottom() - top;
					double radiusX = 0.5 * width + 0.25 * owner.GetPrimaryValue().GetValue();
					double radiusY = 0.5 * height + 0.25 * owner.GetPrimaryValue().GetValue();
					double startX = left + 0.5 * width + radiusX * System.Math.Cos(System.Math.PI / 4.0);
					double startY = top + 0.5 * height + radiusY * System.Math.Sin(System.Math.PI / 4.0);
					double endX = left + 0.5 * width - radiusX * System.Math.Cos(System.Math.PI / 4.0);
					double endY = top + 0.5 * height - radiusY * System.Math.Sin(System.Math.PI / 4.0);

					return CreateShape(owner, new Avalonia.Point[] {
						new Avalonia.Point(startX, startY),
						new Avalonia.Point(endX, endY)
					});
				}

				/// <summary>
				/// The margin is taken off both sides, so the centre stays put while each radius
				/// becomes half the size minus a quarter of the value. In the same example, margin
				/// 10 gives width 80 and radius 45, so the line runs from about (18.2, 81.8) to
				/// (81.8, 18.2), crossing the first line.
				/// </summary>
				private static Avalonia.Controls.Shapes.Shape CreateSecondLine(CanvasShapeBase owner) {
					double margin = 0.5 * owner.GetPrimaryValue().GetValue();
					double left = owner.GetLeft() + margin;
					double top = owner.GetTop() + margin;
					double width = owner.GetRight() - left - margin;
					double height = owner.GetBottom() - top - margin;
					double radiusX = 0.5 * width + 0.25 * owner.GetPrimaryValue().GetValue();
					double radiusY = 0.5 * height + 0.25 * owner.GetPrimaryValue().GetValue();
					double startX = left + 0.5 * width - radiusX * System.Math.Cos(System.Math.PI / 4.0);
					double startY = top + 0.5 * height + radiusY * System.Math.Sin(System.Math.PI / 4.0);
					double endX = left + 0.5 * width + radiusX * System.Math.Cos(System.Math.PI / 4.0);
					double endY = top + 0.5 * height - radiusY * System.Math.Sin(System.Math.PI / 4.0);

					return CreateShape(owner, new Avalonia.Point[] {
						new Avalonia.Point(startX, startY),
						new Avalonia.Point(endX, endY)
					});
				}

			}
		}

}

public class CanvasShape: CanvasShapeBase {

		public override App.Simulation.ChannelElement GetPrimaryValue() {
			return (App.Simulation.ChannelElement) GetChildren()[0];
		}

		public override App.Simulation.UnitsElement GetSecondaryValue() {
			return (App.Simulation.UnitsElement) GetChildren()[1];
		}

}
}
