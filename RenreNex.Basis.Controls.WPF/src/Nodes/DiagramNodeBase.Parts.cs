using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using Variables;

namespace Nodes
{
	public abstract partial class DiagramNodeBase
	{
		private readonly NodeStyle style = new NodeStyle();
		private int layerIndex;

		/// <summary>
		/// Creates the node with the given name.
		/// </summary>
		protected DiagramNodeBase(string name)
			: base(name)
		{
			AddShapeChanged(OnShapeInvalidated);
		}

		/// <summary>
		/// Returns the layer the node was on when it was last made the one edited.
		/// </summary>
		public int GetActiveLayerIndex()
		{
			return layerIndex;
		}

		protected partial class DiagramNodeShapeFactory
		{
			private partial class ShapeAdornment
			{
				private readonly Canvas canvas;
				private readonly Shape lineShape;
				private readonly Shape arrowShape;

				/// <summary>
				/// Adds the shaft and the head of the node's arrow to the canvas.
				/// </summary>
				public ShapeAdornment(DiagramNodeBase node, Canvas canvas)
				{
					this.canvas = canvas;
					lineShape = CreateLine(node);
					arrowShape = CreateArrow(node);
					if (lineShape != null)
					{
						canvas.Children.Add(lineShape);
					}
					if (arrowShape != null)
					{
						canvas.Children.Add(arrowShape);
					}
				}

				/// <summary>
				/// A polyline through the points, drawn with the node's stroke.
				/// </summary>
				private static Shape CreatePolyline(DiagramNodeBase node, System.Windows.Point[] points)
				{
					Polyline line = new Polyline();
					foreach (System.Windows.Point point in points)
					{
						line.Points.Add(point);
					}
					line.Stroke = Brushes.Black;
					line.StrokeThickness = node.GetShapeLayer().GetStrokeThickness();
					return line;
				}
			}
		}
	}
}
