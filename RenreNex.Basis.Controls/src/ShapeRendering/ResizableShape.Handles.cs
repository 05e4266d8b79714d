using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Media;

namespace ShapeRendering
{
	public abstract partial class ResizableShape
	{
		protected partial class ViewAdapterBase
		{
			private partial class HandleAttachment
			{
				/// <summary>
				/// The handle at the middle of the shape's bottom edge, sized by the shape; none
				/// while the shape is locked or disabled.
				/// </summary>
				private static Control CreateHandle(ResizableShape shape)
				{
					if (shape.IsLocked || !shape.IsEnabled)
					{
						return null;
					}
					double size = 4 + shape.Size;
					Rectangle handle = new Rectangle
					{
						Width = size,
						Height = size,
						Fill = Brushes.White,
						Stroke = Brushes.Black,
						StrokeThickness = 1
					};
					Canvas.SetLeft(handle, 0.5 * (shape.Left + shape.Right) - 0.5 * size);
					Canvas.SetTop(handle, shape.Bottom - 0.5 * size);
					return handle;
				}
			}

			private partial class CornerHandles
			{
				/// <summary>
				/// A corner mark through three points.
				/// </summary>
				private static Shape CreateCorner(ResizableShape shape, double x1, double y1, double x2, double y2, double x3, double y3)
				{
					return new Polyline
					{
						Points = new Points { new Point(x1, y1), new Point(x2, y2), new Point(x3, y3) },
						Stroke = Brushes.Black,
						StrokeThickness = 1 + shape.Size / 2
					};
				}
			}
		}
	}
}
