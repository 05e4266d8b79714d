using System;
using System.CodeDom;
using ExpressionSemantics;
using CodeExpressions;

namespace ExpressionTree
{
	/// <summary>
	/// An expression of the model language. It is translated for the unit where it is used, typed,
	/// written as a simulation script and turned into a code expression of the generated model.
	/// </summary>
	public abstract class Operand
	{
		protected Operand ()
		{
		}

		/// <summary>
		/// Translate the expression for the specified unit.
		/// </summary>
		public abstract Operand Translate (EvalContext unit);

		/// <summary>
		/// Translate the expression for the specified unit, where it is read directly.
		/// </summary>
		public abstract Operand TranslateDirect (EvalContext unit);

		/// <summary>
		/// The constant value of the expression, or null when it is known only at run time.
		/// </summary>
		public abstract ExpressionInfo ToConstant ();

		/// <summary>
		/// The type of the result, or an undefined type when the expression is ill-typed.
		/// </summary>
		public abstract TypeRef ResultKind ();

		/// <summary>
		/// The type of the result; an ill-typed expression throws a compilation error.
		/// </summary>
		public abstract TypeRef RequireKind ();

		/// <summary>
		/// Write the expression as a script for the specified simulation monad.
		/// </summary>
		public abstract string ToScript (string monad);

		/// <summary>
		/// Return a code expression to invoke the entity.
		/// </summary>
		public abstract ValueExpression CreateCodeExpression ();

		/// <summary>
		/// Return a code expression to invoke the entity with the specified arguments.
		/// </summary>
		public abstract ValueExpression CreateCodeExpression (CodeExpression[] args);

		/// <summary>
		/// These defaults report nothing as known; constants override them.
		/// </summary>
		public virtual bool IsConstant ()
		{
			return false;
		}

		public virtual bool MatchesValue (double value)
		{
			return false;
		}

		public virtual bool MatchesValue (int value)
		{
			return false;
		}

		public virtual double? GetDoubleValue ()
		{
			return null;
		}

		public virtual int? GetIntValue ()
		{
			return null;
		}

		/// <summary>
		/// The operand passed, or the function applied to this expression and the others.
		/// </summary>
		public virtual Operand Apply (Operand operand)
		{
			return operand;
		}

		public virtual Operand Apply (Func<Operand, Operand> f)
		{
			return f (this);
		}

		public virtual Operand Apply (Func<Operand, Operand, Operand> f, Operand x)
		{
			return f (this, x);
		}

		public virtual Operand Apply (Func<Operand, Operand, Operand, Operand> f, Operand x, Operand y)
		{
			return f (this, x, y);
		}

		public virtual Operand Apply (Func<Operand, Operand, Operand, Operand, Operand> f, Operand x, Operand y, Operand z)
		{
			return f (this, x, y, z);
		}

		public virtual Operand Apply (Func<Operand, Operand, Operand, Operand, Operand, Operand> f, Operand x, Operand y, Operand z, Operand w)
		{
			return f (this, x, y, z, w);
		}
	}
}
