using System.Diagnostics;
using System.Linq;
using System.Text;
using Core;

namespace Model
{
	/// <summary>
	/// Represents a phrase of the Qualeto language.
	/// </summary>
	public class LastValueCsvTable : Expr
	{
		/// <summary>
		/// Initializes a new instance of the LastValueCsvTable.
		/// </summary>
		/// <param name="tracedContext">the trace context of phrase</param>
		/// <param name="options">the series names, the width and the height</param>
		public LastValueCsvTable(SourceSpan tracedContext, SizeOptions options)
			: base(tracedContext)
		{
			// Width and height come from the options' MinSize and MaxSize. The tag array is kept
			// by reference.
			this.Series = options.Tags;
			this.Width = options.MinSize;
			this.Height = options.MaxSize;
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
			// Series are joined by ", ", then a width or height line follows only when that value
			// is set. Tags x and y with height 3 give "lastValueCsvTable { \n  series = [x, y];\n
			// height = 3;\n}".
			StringBuilder buf = new StringBuilder();
			buf.Append("lastValueCsvTable { \n");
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

	/// <summary>
	/// Represents a phrase of the Qualeto language.
	/// </summary>
	public class LastValueHistogram : Expr
	{
		/// <summary>
		/// Initializes a new instance of the LastValueHistogram.
		/// </summary>
		/// <param name="tracedContext">the trace context of phrase</param>
		/// <param name="options">the series names, the width and the height</param>
		public LastValueHistogram(SourceSpan tracedContext, LengthOptions options)
			: base(tracedContext)
		{
			// Width and height come from the options' MinLength and MaxLength. The tag array is
			// kept by reference.
			this.Series = options.Tags;
			this.Width = options.MinLength;
			this.Height = options.MaxLength;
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
			// The layout is the same as LastValueCsvTable under the "lastValueHistogram" keyword.
			// A null width or height omits its line.
			StringBuilder buf = new StringBuilder();
			buf.Append("lastValueHistogram { \n");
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

	/// <summary>
	/// Represents a phrase of the Qualeto language.
	/// </summary>
	public class LastValueStats : Expr
	{
		/// <summary>
		/// Initializes a new instance of the LastValueStats.
		/// </summary>
		/// <param name="tracedContext">the trace context of phrase</param>
		/// <param name="options">the series names and the width</param>
		public LastValueStats(SourceSpan tracedContext, DepthOptions options)
			: base(tracedContext)
		{
			// Only a width is taken from the options, because this node has no height.
			this.Series = options.Tags;
			this.Width = options.Capacity;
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
		/// Get the source code of this phrase.
		/// </summary>
		/// <returns>the source code of phrase</returns>
		public override string ToString()
		{
			// The body has at most two lines: the series list and, when it is set, the width.
			StringBuilder buf = new StringBuilder();
			buf.Append("lastValueStats { \n");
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
			buf.Append("}");
			return buf.ToString();
		}
	}

	/// <summary>
	/// Represents a phrase of the Qualeto language.
	/// </summary>
	public class LastValues : Expr
	{
		/// <summary>
		/// Initializes a new instance of the LastValues.
		/// </summary>
		/// <param name="tracedContext">the trace context of phrase</param>
		/// <param name="tags">the series names</param>
		public LastValues(SourceSpan tracedContext, Core.TagList tags)
			: base(tracedContext)
		{
			// Only the series names are kept, because this node has no size options.
			this.Series = tags.Tags;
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
		/// Get the source code of this phrase.
		/// </summary>
		/// <returns>the source code of phrase</returns>
		public override string ToString()
		{
			// The body is always exactly the series line. No series gives "lastValues { \n  series
			// = [];\n}".
			StringBuilder buf = new StringBuilder();
			buf.Append("lastValues { \n");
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
			buf.Append("}");
			return buf.ToString();
		}
	}
}
