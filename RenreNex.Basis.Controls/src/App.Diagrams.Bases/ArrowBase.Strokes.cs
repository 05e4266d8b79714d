using Avalonia;
using Avalonia.Controls.Shapes;
using Avalonia.Media;

namespace App.Diagrams.Bases
{
	public abstract partial class ArrowBase
	{
		protected ArrowBase() : this(string.Empty)
		{
		}

		protected partial class ArrowRenderer
		{
			private partial class ArrowAdornment
			{
				/// <summary>
				/// A stroke through the points, as thick as the border of the arrow's head.
				/// </summary>
				private static Shape CreateLine(ArrowBase arrow, Point[] points)
				{
					return new Polyline
					{
						Points = new Points(points),
						Stroke = Brushes.Black,
						StrokeThickness = arrow.Head.BorderThickness
					};
				}
			}
		}
	}
}
