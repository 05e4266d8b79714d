// Stand-in for OxyPlot.Wpf's renderer (OxyPlot.Wpf is not served by NuGet): draws OxyPlot.Core's
// primitives (lines, polygons, ellipses, rectangles, text) on a WPF DrawingContext.
namespace OxyPlot.Wpf
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// An OxyPlot render context over a WPF drawing context.
    /// </summary>
    public class WpfRenderContext : RenderContextBase
    {
        private readonly DrawingContext dc;
        private int clips;

        public WpfRenderContext(DrawingContext dc)
        {
            this.dc = dc;
        }

        private static Color ToColor(OxyColor c)
        {
            return Color.FromArgb(c.A, c.R, c.G, c.B);
        }

        private static Brush ToBrush(OxyColor c)
        {
            return c.IsInvisible() ? null : new SolidColorBrush(ToColor(c));
        }

        private static Pen ToPen(OxyColor c, double thickness, double[] dashArray, LineJoin lineJoin)
        {
            if (c.IsInvisible() || thickness <= 0)
            {
                return null;
            }
            Pen pen = new Pen(new SolidColorBrush(ToColor(c)), thickness);
            if (dashArray != null && dashArray.Length > 0)
            {
                pen.DashStyle = new DashStyle(System.Linq.Enumerable.Select(dashArray, d => d / thickness), 0);
            }
            pen.LineJoin = lineJoin == LineJoin.Round ? PenLineJoin.Round : lineJoin == LineJoin.Bevel ? PenLineJoin.Bevel : PenLineJoin.Miter;
            return pen;
        }

        private static Geometry ToGeometry(IList<ScreenPoint> points, bool closed)
        {
            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext g = geometry.Open())
            {
                if (points.Count > 0)
                {
                    g.BeginFigure(new Point(points[0].X, points[0].Y), closed, closed);
                    for (int i = 1; i < points.Count; i++)
                    {
                        g.LineTo(new Point(points[i].X, points[i].Y), true, false);
                    }
                }
            }
            geometry.Freeze();
            return geometry;
        }

        /// <summary>
        /// The edge rendering mode is ignored by every drawing method in this stub, whereas
        /// OxyPlot.Wpf uses it to set how WPF renders shape edges.
        /// </summary>
        public override void DrawLine(IList<ScreenPoint> points, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode, double[] dashArray, LineJoin lineJoin)
        {
            Pen pen = ToPen(stroke, thickness, dashArray, lineJoin);
            if (pen != null && points.Count > 1)
            {
                dc.DrawGeometry(null, pen, ToGeometry(points, false));
            }
        }

        public override void DrawPolygon(IList<ScreenPoint> points, OxyColor fill, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode, double[] dashArray, LineJoin lineJoin)
        {
            if (points.Count > 1)
            {
                dc.DrawGeometry(ToBrush(fill), ToPen(stroke, thickness, dashArray, lineJoin), ToGeometry(points, true));
            }
        }

        public override void DrawEllipse(OxyRect rect, OxyColor fill, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode)
        {
            dc.DrawEllipse(ToBrush(fill), ToPen(stroke, thickness, null, LineJoin.Miter), new Point(rect.Center.X, rect.Center.Y), rect.Width / 2, rect.Height / 2);
        }

        public override void DrawRectangle(OxyRect rect, OxyColor fill, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode)
        {
            dc.DrawRectangle(ToBrush(fill), ToPen(stroke, thickness, null, LineJoin.Miter), new Rect(rect.Left, rect.Top, rect.Width, rect.Height));
        }

        private static FormattedText Format(string text, string fontFamily, double fontSize, double fontWeight, OxyColor fill)
        {
            Typeface typeface = new Typeface(
                new FontFamily(string.IsNullOrEmpty(fontFamily) ? "Segoe UI" : fontFamily),
                FontStyles.Normal,
                FontWeight.FromOpenTypeWeight((int)System.Math.Max(1, System.Math.Min(999, fontWeight))),
                FontStretches.Normal);
            return new FormattedText(text ?? "", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSize > 0 ? fontSize : 12, ToBrush(fill) ?? Brushes.Black, 1.0);
        }

        public override void DrawText(ScreenPoint p, string text, OxyColor fill, string fontFamily, double fontSize, double fontWeight, double rotation, OxyPlot.HorizontalAlignment halign, OxyPlot.VerticalAlignment valign, OxySize? maxSize)
        {
            FormattedText formatted = Format(text, fontFamily, fontSize, fontWeight, fill);
            if (maxSize != null)
            {
                formatted.MaxTextWidth = System.Math.Max(1, maxSize.Value.Width);
                formatted.MaxTextHeight = System.Math.Max(1, maxSize.Value.Height);
            }
            double dx = halign == OxyPlot.HorizontalAlignment.Center ? -formatted.Width / 2 : halign == OxyPlot.HorizontalAlignment.Right ? -formatted.Width : 0;
            double dy = valign == OxyPlot.VerticalAlignment.Middle ? -formatted.Height / 2 : valign == OxyPlot.VerticalAlignment.Bottom ? -formatted.Height : 0;
            dc.PushTransform(new TranslateTransform(p.X, p.Y));
            dc.PushTransform(new RotateTransform(rotation));
            dc.DrawText(formatted, new Point(dx, dy));
            dc.Pop();
            dc.Pop();
        }

        public override OxySize MeasureText(string text, string fontFamily, double fontSize, double fontWeight)
        {
            if (string.IsNullOrEmpty(text))
            {
                return OxySize.Empty;
            }
            FormattedText formatted = Format(text, fontFamily, fontSize, fontWeight, OxyColors.Black);
            return new OxySize(formatted.Width, formatted.Height);
        }

        public override int ClipCount
        {
            get { return clips; }
        }

        public override void PushClip(OxyRect clippingRectangle)
        {
            dc.PushClip(new RectangleGeometry(new Rect(clippingRectangle.Left, clippingRectangle.Top, clippingRectangle.Width, clippingRectangle.Height)));
            clips++;
        }

        public override void PopClip()
        {
            if (clips > 0)
            {
                dc.Pop();
                clips--;
            }
        }
    }
}
