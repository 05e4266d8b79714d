using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Media;
using Collections;

namespace ShapeRendering
{
	public abstract partial class PathShapeBase
	{
		private AlignKind figureKind = AlignKind.Start;
		private readonly FigureModel startFigure = new FigureModel();
		private readonly FigureModel endFigure = new FigureModel();

		protected partial class PathShapeRenderer
		{
			private partial class PathShapeAttachment
			{
				/// <summary>
				/// The path of the active figure, stroked dashed while the element is not filled.
				/// </summary>
				private static Control CreateShape(PathShapeBase l)
				{
					PathFigure figure = CreateFigure(l);
					if (figure == null)
					{
						return null;
					}
					figure.IsClosed = l.IsClosedShape;
					PathGeometry geometry = new PathGeometry();
					geometry.Figures.Add(figure);
					Path path = new Path
					{
						Data = geometry,
						Stroke = Brushes.Black,
						StrokeThickness = l.Thickness
					};
					if (l.IsFilled)
					{
						path.Fill = Brushes.White;
					}
					else
					{
						path.StrokeDashArray = new AvaloniaList<double>(dashPattern);
					}
					return path;
				}

				/// <summary>
				/// The polyline through the points of the active figure; none with fewer than two.
				/// </summary>
				private static PathSegment CreateSegment(PathShapeBase l)
				{
					FigureModel model = l.ActiveFigure;
					if (model == null || model.PointCount < 2)
					{
						return null;
					}
					PolyLineSegment segment = new PolyLineSegment();
					foreach (Point point in model.GetPoints())
					{
						segment.Points.Add(point);
					}
					return segment;
				}
			}
		}
	}
}
