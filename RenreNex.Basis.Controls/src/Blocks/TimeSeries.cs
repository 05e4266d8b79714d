/*
 * Syntax node for a time series definition. It copies the series names and an optional width and
 * height from a TimeSeriesParts holder, and prints them back in a block-like text form.
 */
using System.Text;

using Core;

namespace Blocks
{
    /// <summary>
    /// Represents a time series definition.
    /// </summary>
    public class TimeSeries : Node
    {
        public TimeSeries(SourceSpan span, TimeSeriesParts parts) : base(span)
        {
            Series = parts.Series;
            Width = parts.Width;
            Height = parts.Height;
        }

        public string[] Series { get; }

        public int? Width { get; }

        public int? Height { get; }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("timeSeries { \n");
            sb.Append("  series = [");
            // The flag puts ", " only between names, so {"a","b"} prints as [a, b] and an empty
            // list prints as []; names are not quoted.
            bool first = true;
            foreach (string series in Series)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    sb.Append(", ");
                }
                sb.Append(series);
            }
            sb.Append("];\n");
            // Width and height lines appear only when set; with width 400 and no height, the
            // result ends "  width = 400;\n}".
            if (Width.HasValue)
            {
                sb.Append("  width = " + Width.Value.ToString() + ";\n");
            }
            if (Height.HasValue)
            {
                sb.Append("  height = " + Height.Value.ToString() + ";\n");
            }
            sb.Append("}");
            return sb.ToString();
        }
    }
}
