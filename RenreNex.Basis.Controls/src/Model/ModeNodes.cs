using System;
using Core;

namespace Model
{
	/// <summary>
	/// Represents a phrase of the Qualeto language.
	/// </summary>
	public class Flow : Expr
	{
		/// <summary>
		/// Initializes a new instance of the Flow.
		/// </summary>
		/// <param name="tracedContext">the trace context of phrase</param>
		/// <param name="kind">the flow kind</param>
		/// <param name="pair">the flow parts</param>
		public Flow(SourceSpan tracedContext, Mode kind, BindPair pair)
			: base(tracedContext)
		{
			// The pair is unpacked here and not kept. Its IsOptional value becomes IsLocal, Second
			// becomes Guard, and Last becomes Handler.
			this.Kind = kind;
			this.Target = pair.First;
			this.IsLocal = pair.IsOptional;
			this.Guard = pair.Second;
			this.Label = pair.Label;
			this.Handler = pair.Last;
		}

		/// <summary>
		/// Get the flow kind.
		/// </summary>
		public Mode Kind
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the flow target tree.
		/// </summary>
		public Expr Target
		{
			get;
			private set;
		}

		/// <summary>
		/// Get whether the flow is local.
		/// </summary>
		public bool IsLocal
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the guard tree.
		/// </summary>
		public Expr Guard
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the label.
		/// </summary>
		public string Label
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the handler tree.
		/// </summary>
		public Expr Handler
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
			// Only the target is printed. Kind, guard, label, handler and the local flag never
			// appear in the text, so two flows on the same target print alike.
			return "flow " + this.Target?.ToString() + " {...}";
		}
	}

	/// <summary>
	/// Represents a phrase of the Qualeto language.
	/// </summary>
	public class RefAssignment : Expr
	{
		/// <summary>
		/// Initializes a new instance of the RefAssignment.
		/// </summary>
		/// <param name="tracedContext">the trace context of phrase</param>
		/// <param name="target">the left side tree</param>
		/// <param name="value">the tree of the right side</param>
		public RefAssignment(SourceSpan tracedContext, Expr target, Expr value)
			: base(tracedContext)
		{
			this.Target = target;
			this.Value = value;
		}

		/// <summary>
		/// Get the left side tree.
		/// </summary>
		public Expr Target
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the tree of the right side.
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
			// The target is wrapped in ref(...) inside Block.assign. A target t and a value v give
			// "Block.assign (ref(t) <- v)".
			return "Block.assign (ref(" + this.Target.ToString() + ") <- " + this.Value.ToString() + ")";
		}
	}

	/// <summary>
	/// Represents a phrase of the Qualeto language.
	/// </summary>
	public class AwaitStatement : Expr
	{
		/// <summary>
		/// Initializes a new instance of the AwaitStatement.
		/// </summary>
		/// <param name="tracedContext">the trace context of phrase</param>
		/// <param name="expression">the tree</param>
		/// <param name="targetName">the variable for assignment</param>
		public AwaitStatement(SourceSpan tracedContext, Expr expression, string targetName)
			: base(tracedContext)
		{
			this.Expression = expression;
			this.TargetName = targetName;
		}

		/// <summary>
		/// Get the tree.
		/// </summary>
		public Expr Expression
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the variable for assignment.
		/// </summary>
		public string TargetName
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
			// A null TargetName gives the plain await form. A name x with an expression e gives
			// "Block.await (transact.x <- e)".
			if (this.TargetName == null)
			{
				return "Block.await (" + this.Expression?.ToString() + ")";
			}
			else
			{
				return "Block.await (transact." + this.TargetName + " <- " + this.Expression?.ToString() + ")";
			}
		}
	}

	/// <summary>
	/// Represents a binary operator.
	/// </summary>
	public class BinaryExpression : Expr
	{
		/// <summary>
		/// Initializes a new instance of the BinaryExpression.
		/// </summary>
		/// <param name="tracedContext">the trace context of phrase</param>
		/// <param name="op">the operator kind</param>
		/// <param name="left">the left operand</param>
		/// <param name="right">the right operand</param>
		public BinaryExpression(SourceSpan tracedContext, Channel op, Expr left, Expr right)
			: base(tracedContext)
		{
			// The constructor accepts any Channel value, and its symbol is chosen only when
			// printing.
			this.Operator = op;
			this.Left = left;
			this.Right = right;
		}

		/// <summary>
		/// Get the operator kind.
		/// </summary>
		public Channel Operator
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the left operand.
		/// </summary>
		public Expr Left
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the right operand.
		/// </summary>
		public Expr Right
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
			// Every operator result is fully parenthesised, so nesting survives reprinting without
			// precedence rules. Alpha(a, Beta(b, c)) prints "(a + (b * c))". A null operand prints
			// as empty text.
			switch (this.Operator)
			{
				case Channel.Alpha:
					return "(" + Left?.ToString() + " + " + Right?.ToString() + ")";
				case Channel.AlphaAlt:
					return "(" + Left?.ToString() + " - " + Right?.ToString() + ")";
				case Channel.Beta:
					return "(" + Left?.ToString() + " * " + Right?.ToString() + ")";
				case Channel.BetaAlt:
					return "(" + Left?.ToString() + " / " + Right?.ToString() + ")";
				case Channel.Gamma:
					return "(" + Left?.ToString() + " := " + Right?.ToString() + ")";
				case Channel.GammaAlt:
					return "(" + Left?.ToString() + " == " + Right?.ToString() + ")";
				case Channel.Delta:
					return "(" + Left?.ToString() + " != " + Right?.ToString() + ")";
				case Channel.DeltaAlt:
					return "(" + Left?.ToString() + " and " + Right?.ToString() + ")";
				case Channel.Epsilon:
					return "(" + Left?.ToString() + " or " + Right?.ToString() + ")";
				case Channel.EpsilonAlt:
					return "(" + Left?.ToString() + " < " + Right?.ToString() + ")";
				case Channel.Zeta:
					return "(" + Left?.ToString() + " <= " + Right?.ToString() + ")";
				case Channel.ZetaAlt:
					return "(" + Left?.ToString() + " > " + Right?.ToString() + ")";
				case Channel.Eta:
					return "(" + Left?.ToString() + " >= " + Right?.ToString() + ")";
				case Channel.EtaAlt:
					return "(" + Left?.ToString() + " >>> " + Right?.ToString() + ")";
				// A Channel value not listed here throws, so a new Channel member needs a case
				// here before such a node can print.
				default:
					throw new InvalidOperationException();
			}
		}
	}
}
