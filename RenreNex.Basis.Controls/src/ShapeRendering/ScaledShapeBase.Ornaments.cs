using System;
using Avalonia;
using Avalonia.Controls.Shapes;
using Avalonia.Media;

namespace ShapeRendering
{
	public abstract partial class ScaledShapeBase
	{
		private bool showsOrnaments;
		private OrnamentEnd firstOrnamentStart = new OrnamentEnd(0, 0);
		private OrnamentEnd firstOrnamentEnd = new OrnamentEnd(0, 0);
		private OrnamentEnd secondOrnamentStart = new OrnamentEnd(0, 0);
		private OrnamentEnd secondOrnamentEnd = new OrnamentEnd(0, 0);

		/// <summary>
		/// The ornaments follow the path: a thick shape shows two strokes across its desired box,
		/// corner to corner.
		/// </summary>
		protected override void RebuildPath(EventArgs l)
		{
			base.RebuildPath(l);
			double left = GetStart();
			double top = GetPosition();
			showsOrnaments = Thickness > 1;
			firstOrnamentStart = new OrnamentEnd(left, top);
			firstOrnamentEnd = new OrnamentEnd(left + DesiredWidth, top + DesiredHeight);
			secondOrnamentStart = new OrnamentEnd(left, top + DesiredHeight);
			secondOrnamentEnd = new OrnamentEnd(left + DesiredWidth, top);
		}

		/// <summary>
		/// An end of an ornament.
		/// </summary>
		private sealed class OrnamentEnd
		{
			private readonly double x;
			private readonly double y;

			public OrnamentEnd(double x, double y)
			{
				this.x = x;
				this.y = y;
			}

			public double Abscissa()
			{
				return x;
			}

			public double Ordinate()
			{
				return y;
			}
		}

		protected partial class ScaledShapeRenderer
		{
			private partial class ScaledShapeAttachment
			{
				/// <summary>
				/// A stroke of the shape's thickness from the first point to the second.
				/// </summary>
				private static Shape InterfaceForAnElementByTwoPoints(ScaledShapeBase l, double x1, double y1, double x2, double y2)
				{
					return new Line
					{
						StartPoint = new Point(x1, y1),
						EndPoint = new Point(x2, y2),
						Stroke = Brushes.Black,
						StrokeThickness = l.Thickness
					};
				}
			}
		}
	}
}
