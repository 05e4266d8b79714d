using System;
using System.Text;
using Core;

namespace Model
{
	/// <summary>
	/// Represents an update of a value.
	/// </summary>
	public class Update : Expr
	{
		/// <summary>
		/// Initializes a new instance of the Update.
		/// </summary>
		/// <param name="tracedContext">the trace context of phrase</param>
		/// <param name="target">the left side of equation</param>
		/// <param name="value">the right side of equation</param>
		public Update(SourceSpan tracedContext, Expr target, Expr value)
			: base(tracedContext)
		{
			this.Target = target;
			this.Value = value;
		}

		/// <summary>
		/// Get the left part of equation.
		/// </summary>
		public Expr Target
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the right part of equation.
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
			// This prints a bare "target <- value" with no Block.assign wrapper. A null side
			// prints as empty text.
			return this.Target?.ToString() + " <- " + this.Value?.ToString();
		}
	}

	/// <summary>
	/// Represents a module declaration.
	/// </summary>
	public class ModuleDeclaration : Expr
	{
		/// <summary>
		/// Initializes a new instance of the ModuleDeclaration.
		/// </summary>
		/// <param name="tracedContext">the trace context of phrase</param>
		/// <param name="name">the module name</param>
		/// <param name="members">the module members</param>
		public ModuleDeclaration(SourceSpan tracedContext, string name, Expr[] members)
			: base(tracedContext)
		{
			this.Name = name;
			this.Members = members;
		}

		/// <summary>
		/// Get the module name.
		/// </summary>
		public string Name
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the module members.
		/// </summary>
		public Expr[] Members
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
			// Members are never printed, and the body is always elided as "{...}".
			return "module " + this.Name + " {...}";
		}
	}

	/// <summary>
	/// Represents an object that we can instantiate.
	/// </summary>
	public class ObjectCreation : Expr
	{
		/// <summary>
		/// Initializes a new instance of the ObjectCreation.
		/// </summary>
		/// <param name="tracedContext">the trace context of phrase</param>
		/// <param name="type">the tree for instantiation</param>
		/// <param name="argument">the argument of constructor</param>
		public ObjectCreation(SourceSpan tracedContext, Expr type, Expr argument)
			: base(tracedContext)
		{
			this.Type = type;
			this.Argument = argument;
		}

		/// <summary>
		/// Get the tree for instantiation.
		/// </summary>
		public Expr Type
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the argument of constructor.
		/// </summary>
		public Expr Argument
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
			// The argument prints inline, so a list argument of a and b gives "new T(a, b)" rather
			// than "new T([a, b])".
			return "new " + this.Type?.ToString() + "(" + this.Argument?.ToInlineString() + ")";
		}
	}

	/// <summary>
	/// Represents a phrase of the Qualeto language.
	/// </summary>
	public class FieldAccess : Expr
	{
		/// <summary>
		/// Initializes a new instance of the FieldAccess.
		/// </summary>
		/// <param name="tracedContext">the trace context of phrase</param>
		/// <param name="target">the tree</param>
		/// <param name="member">the member name</param>
		public FieldAccess(SourceSpan tracedContext, Expr target, string member)
			: base(tracedContext)
		{
			this.Target = target;
			this.Member = member;
		}

		/// <summary>
		/// Get the tree.
		/// </summary>
		public Expr Target
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the member name.
		/// </summary>
		public string Member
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
			// The member follows "->" with no spaces. A null target with member m gives "->m".
			return this.Target?.ToString() + "->" + this.Member;
		}
	}

	/// <summary>
	/// Represents a sequence of phrases joined by a separator.
	/// </summary>
	public class Sequence : Expr
	{
		/// <summary>
		/// Initializes a new instance of the Sequence.
		/// </summary>
		/// <param name="tracedContext">the trace context of phrase</param>
		/// <param name="separator">the separator kind</param>
		/// <param name="args">the items</param>
		public Sequence(
			SourceSpan tracedContext, Placeholder separator, params Expr[] args)
			: base(tracedContext)
		{
			// Because of params, callers may pass the items one by one or as a single array. That
			// array is kept as given.
			this.Separator = separator;
			this.Items = args;
		}

		/// <summary>
		/// Get the separator kind.
		/// </summary>
		public Placeholder Separator
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the items.
		/// </summary>
		public Expr[] Items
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
			StringBuilder buf = new StringBuilder();
			foreach (Expr item in this.Items)
			{
				// The separator depends on buffer length, not item position. If the leading items
				// print as empty text, the next item gets no separator before it.
				if (buf.Length > 0)
				{
					buf.Append(LexicalString(this.Separator)).Append(item.ToString());
				}
				else
				{
					buf.Append(item.ToString());
				}
			}
			return buf.ToString();
		}

		/// <summary>
		/// Only Placeholder.Empty has a spelling, " | ", and any other separator throws. The throw
		/// happens only once the buffer is non-empty, so a single-item sequence prints with any
		/// separator.
		/// </summary>
		static string LexicalString(Placeholder op)
		{
			switch (op)
			{
				case Placeholder.Empty:
					return " | ";
				default:
					throw new InvalidOperationException();
			}
		}
	}
}
