namespace App.Diagrams.Nodes {
	using global::App.Diagrams.Bases;
	using global::Avalonia;
	using global::Avalonia.Controls;
	using global::Avalonia.Controls.Shapes;
	using global::Avalonia.Media;

	public abstract partial class ShapeNode {

		protected ShapeNode(string key)
			: base(key) {
		}

		/// <summary>
		/// Puts the shape in a container; the marks are drawn in the container's line style.
		/// </summary>
		public void SetDiagram(NodeContainer value) {
			this.diagram = value;
		}

		protected partial class ShapeAdornerView {

			private partial class AdornerHost {
				private readonly Canvas element;

				private readonly Shape errorVisual;

				private readonly Shape buildVisual;

				/// <summary>
				/// The line and the chevron of the shape, drawn only while it is in a container.
				/// </summary>
				public AdornerHost(ShapeNode forme, Canvas element) {
					this.element = element;
					if (forme.GetDiagram() != null) {
						this.errorVisual = CreateLine(forme);
						this.buildVisual = CreateChevron(forme);
						element.Children.Add(this.errorVisual);
						element.Children.Add(this.buildVisual);
					}
				}

				/// <summary>
				/// A stroke through the points, as thick as the shape's outline.
				/// </summary>
				private static Shape A(ShapeNode forme, Point[] points) {
					return new Polyline {
						Points = new Points(points),
						Stroke = Brushes.Black,
						StrokeThickness = forme.GetShapeLayer().GetOutlineWidth()
					};
				}
			}
		}
	}
}
