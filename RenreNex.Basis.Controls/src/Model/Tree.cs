using System.Diagnostics;
using System.Text;
using Core;

namespace Model
{
	/// <summary>
	/// Represents a phrase of the Qualeto language.
	/// </summary>
	public class Conditional : Expr
	{
		/// <summary>
		/// Initializes a new instance of the Conditional.
		/// </summary>
		/// <param name="tracedContext">the trace context of phrase</param>
		/// <param name="condition">the condition tree</param>
		/// <param name="thenBranch">the true branch tree</param>
		/// <param name="elseBranch">the false branch tree</param>
		public Conditional(SourceSpan tracedContext, Expr condition, Expr thenBranch, Expr elseBranch)
			: base(tracedContext)
		{
			this.Condition = condition;
			this.ThenBranch = thenBranch;
			this.ElseBranch = elseBranch;
		}

		/// <summary>
		/// Get the condition tree.
		/// </summary>
		public Expr Condition
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the true branch tree.
		/// </summary>
		public Expr ThenBranch
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the false branch tree.
		/// </summary>
		public Expr ElseBranch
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
			// Each part uses a null-conditional call, so a missing branch prints as empty text,
			// for example "if c then x else ".
			return "if " + this.Condition?.ToString() + " then " + this.ThenBranch?.ToString() + " else " + this.ElseBranch?.ToString();
		}
	}

	/// <summary>
	/// Represents a phrase of the Qualeto language.
	/// </summary>
	public class ExpressionList : Expr
	{
		/// <summary>
		/// Initializes a new instance of the ExpressionList.
		/// </summary>
		/// <param name="tracedContext">the trace context of phrase</param>
		/// <param name="items">the trees</param>
		public ExpressionList(SourceSpan tracedContext, Expr[] items)
			: base(tracedContext)
		{
			this.Items = items;
		}

		/// <summary>
		/// Get the trees.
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
			// Items are joined by ", " inside brackets. An empty array prints "[]".
			StringBuilder buf = new StringBuilder();
			buf.Append("[");
			for (int i = 0; i < this.Items.Length; i++)
			{
				if (i > 0)
				{
					buf.Append(", ").Append(this.Items[i].ToString());
				}
				else
				{
					buf.Append(this.Items[i].ToString());
				}
			}
			buf.Append("]");
			return buf.ToString();
		}

		/// <summary>
		/// Get the description of this object.
		/// </summary>
		/// <returns>the description of this object</returns>
		public override string ToInlineString()
		{
			// This prints the same list without brackets and is used when the list is an argument.
			// An empty array prints "", and each item still prints in full form.
			StringBuilder buf = new StringBuilder();
			for (int i = 0; i < this.Items.Length; i++)
			{
				if (i > 0)
				{
					buf.Append(", ").Append(this.Items[i].ToString());
				}
				else
				{
					buf.Append(this.Items[i].ToString());
				}
			}
			return buf.ToString();
		}
	}
}
