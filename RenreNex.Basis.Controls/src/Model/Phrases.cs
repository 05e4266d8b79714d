using Core;

namespace Model
{
	/// <summary>
	/// Represents a connection between two phrases.
	/// </summary>
	public class Connection : Expr
	{
		/// <summary>
		/// Initializes a new instance of the Connection.
		/// </summary>
		/// <param name="tracedContext">the trace context of phrase</param>
		/// <param name="target">the target tree</param>
		/// <param name="source">the source tree</param>
		public Connection(SourceSpan tracedContext, Expr target, Expr source)
			: base(tracedContext)
		{
			// The constructor takes the target first, but ToString prints the source first, so the
			// argument order and the printed order differ.
			this.Target = target;
			this.Source = source;
		}

		/// <summary>
		/// Get the target tree.
		/// </summary>
		public Expr Target
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the source tree.
		/// </summary>
		public Expr Source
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
			// Both sides print in inline form, so an ExpressionList side loses its brackets. A
			// source a and a target b give "[a -> b]".
			return "[" + this.Source.ToInlineString() + " -> " + this.Target.ToInlineString() + "]";
		}
	}

	/// <summary>
	/// Represents an assignment of a named value.
	/// </summary>
	public class Assignment : Expr
	{
		/// <summary>
		/// Initializes a new instance of the Assignment.
		/// </summary>
		/// <param name="tracedContext">the trace context of phrase</param>
		/// <param name="name">the name to assign</param>
		/// <param name="value">the tree of the value</param>
		public Assignment(SourceSpan tracedContext, string name, Expr value)
			: base(tracedContext)
		{
			this.Name = name;
			this.Value = value;
		}

		/// <summary>
		/// Get the name to assign.
		/// </summary>
		public string Name
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the tree of the value.
		/// </summary>
		public Expr Value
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
			// The name and value are wrapped as "Block.assign (name <- value)". Update, by
			// contrast, prints the bare arrow form.
			return "Block.assign (" + this.Name + " <- " + this.Value.ToString() + ")";
		}
	}

	/// <summary>
	/// Represents a phrase qualified by a keyword.
	/// </summary>
	public class Qualifier : Expr
	{
		/// <summary>
		/// The keyword of a graph.
		/// </summary>
		public static readonly string GraphKeyword = "graph";

		/// <summary>
		/// The keyword of an assembly.
		/// </summary>
		public static readonly string AssemblyKeyword = "assembly";

		/// <summary>
		/// The keyword of a class.
		/// </summary>
		public static readonly string ClassKeyword = "class";

		/// <summary>
		/// The keyword.
		/// </summary>
		public string Keyword;

		/// <summary>
		/// Initializes a new instance of the Qualifier.
		/// </summary>
		/// <param name="tracedContext">the trace context of phrase</param>
		/// <param name="keyword">the keyword</param>
		public Qualifier(SourceSpan tracedContext, string keyword)
			: base(tracedContext)
		{
			// Word reads this same public field, so assigning Keyword later also changes what Word
			// returns.
			this.Keyword = keyword;
		}

		/// <summary>
		/// Get the keyword.
		/// </summary>
		public string Word
		{
			get { return this.Keyword; }
		}
	}
}
