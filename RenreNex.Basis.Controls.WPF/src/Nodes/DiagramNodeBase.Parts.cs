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

		private DiagramNodeBase ownerNode;
		private DiagramNodeBase root;
		private ElementContexts.IElementContext boundContext;

		/// <summary>
		/// Returns the node this one belongs to; null for a node of its own.
		/// </summary>
		public DiagramNodeBase GetOwnerNode()
		{
			return ownerNode;
		}

		/// <summary>
		/// Returns the node at the top of the owners of this one.
		/// </summary>
		public DiagramNodeBase GetRoot()
		{
			DiagramNodeBase node = this;
			while (node.ownerNode != null)
			{
				node = node.ownerNode;
			}
			return node;
		}

		/// <summary>
		/// Binds the node to the root it is evaluated under, in the context of its owner.
		/// </summary>
		protected void Bind(DiagramNodeBase root, ElementContexts.IElementContext context)
		{
			this.root = root;
			boundContext = context;
		}

		/// <summary>
		/// Evaluates the node: it is told before.
		/// </summary>
		public void Evaluate()
		{
			OnBeforeEvaluation();
		}

		/// <summary>
		/// Called when the context of the node is ready.
		/// </summary>
		protected virtual void OnContextReady()
		{
		}

		/// <summary>
		/// Called before the node is evaluated.
		/// </summary>
		protected virtual void OnBeforeEvaluation()
		{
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
