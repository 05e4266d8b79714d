using System.Text;
using Core;

namespace Model
{
	/// <summary>
	/// Represents a phrase of the Qualeto language.
	/// </summary>
	public class DeviationChart : Expr
	{
		/// <summary>
		/// Initializes a new instance of the DeviationChart.
		/// </summary>
		/// <param name="tracedContext">the trace context of phrase</param>
		/// <param name="options">the series names, the width and the height</param>
		public DeviationChart(SourceSpan tracedContext, CountOptions options)
			: base(tracedContext)
		{
			// The series array is kept by reference. Width and height come from the options'
			// MinCount and MaxCount.
			this.Series = options.Names;
			this.Width = options.MinCount;
			this.Height = options.MaxCount;
		}

		/// <summary>
		/// Get the series names.
		/// </summary>
		public string[] Series
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the width.
		/// </summary>
		public int? Width
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the height.
		/// </summary>
		public int? Height
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the source code of this phrase.
		/// </summary>
		/// <returns>the source code of phrase</returns>
		public override string ToString()
		{
			// The layout matches CsvTable except for the keyword. An empty Series prints "series =
			// [];", and a missing width or height drops that line.
			StringBuilder buf = new StringBuilder();
			buf.Append("deviationChart { \n");
			buf.Append("  series = [");
			bool f = true;
			foreach (string s in this.Series)
			{
				if (f)
				{
					f = false;
				}
				else
				{
					buf.Append(", ");
				}
				buf.Append(s);
			}
			buf.Append("];\n");
			if (this.Width.HasValue)
			{
				buf.Append("  width = " + this.Width.Value.ToString() + ";\n");
			}
			if (this.Height.HasValue)
			{
				buf.Append("  height = " + this.Height.Value.ToString() + ";\n");
			}
			buf.Append("}");
			return buf.ToString();
		}
	}
}
