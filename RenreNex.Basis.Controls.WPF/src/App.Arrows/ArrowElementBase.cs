using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace App.Arrows
{
	/// <summary>
	/// An arrow drawn on the canvas: it has the handle its kind makes, the layer its state is
	/// drawn on, and the context it is edited in.
	/// </summary>
	public abstract class ArrowElementBase : ShapeNode
	{
		/// <summary>
		/// The context of the arrow, made by its kind on first use.
		/// </summary>
		protected ConnectorContext context;

		private HandleBase handle;

		protected ArrowElementBase(string name)
			: base(name)
		{
		}

		/// <summary>
		/// The layers of an arrow: its shape layer, the image layer it starts from and its
		/// descriptive layer.
		/// </summary>
		protected override object[] CreateParts()
		{
			return new object[]
			{
				new App.Containers.ShapeLayer(),
				new Switching.ImageLayer(),
				new Switching.DescriptiveLayerBase()
			};
		}

		/// <summary>
		/// Gets or sets the state of the arrow's layer.
		/// </summary>
		protected ElementState State { get; set; }

		/// <summary>
		/// Creates the handle the arrow is moved by.
		/// </summary>
		protected virtual HandleBase CreateArrowHandle()
		{
			return null;
		}

		/// <summary>
		/// Returns the state of the layer the arrow is drawn on.
		/// </summary>
		protected virtual ElementState GetArrowLayer()
		{
			return State;
		}

		/// <summary>
		/// Gets the context the arrow is edited in.
		/// </summary>
		protected virtual ConnectorContext Context
		{
			get
			{
				if (context == null)
				{
					context = new ConnectorContext(this);
				}
				return context;
			}
		}

		/// <summary>
		/// The context of the arrow is its connector context.
		/// </summary>
		protected override ElementContexts.IElementContext CreateContext()
		{
			return Context;
		}

		/// <summary>
		/// A stroke of the arrow through the points, as thick as its line.
		/// </summary>
		protected static Shape CreateStroke(ArrowElementBase arrow, Point[] points)
		{
			Polyline stroke = new Polyline();
			foreach (Point point in points)
			{
				stroke.Points.Add(point);
			}
			stroke.Stroke = Brushes.Black;
			stroke.StrokeThickness = arrow.GetShapeLayer().GetStrokeThickness();
			return stroke;
		}

		/// <summary>
		/// The stroke of the arrow's marker through the points.
		/// </summary>
		protected static Shape MakeArrowFor(ArrowElementBase arrow, Point[] points)
		{
			Shape stroke = CreateStroke(arrow, points);
			stroke.StrokeThickness = arrow.Marker.GetThickness();
			return stroke;
		}
	}
}
