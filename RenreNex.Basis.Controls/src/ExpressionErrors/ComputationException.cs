using System;
using System.CodeDom;
using ExpressionSemantics;
using CodeExpressions;
using ExpressionTree;

namespace ExpressionErrors
{
	/// <summary>
	/// An expression that cannot be computed where it is used, with the message that says why.
	/// Translating it gives itself; typing it strictly throws the message.
	/// </summary>
	public class ComputationException : Operand
	{
		private readonly string message;

		public ComputationException (string message)
		{
			this.message = message;
		}

		public override Operand Translate (EvalContext unit)
		{
			return this;
		}

		public override Operand TranslateDirect (EvalContext unit)
		{
			return this;
		}

		public override ExpressionInfo ToConstant ()
		{
			return null;
		}

		public override TypeRef ResultKind ()
		{
			return TypeRef.NotSupported;
		}

		public override TypeRef RequireKind ()
		{
			throw new ExpressionCompilation.CompilationError (this, this.message);
		}

		public override string ToScript (string monad)
		{
			throw new InvalidOperationException (this.message);
		}

		public override ValueExpression CreateCodeExpression ()
		{
			throw new InvalidOperationException (this.message);
		}

		public override ValueExpression CreateCodeExpression (CodeExpression[] args)
		{
			throw new InvalidOperationException (this.message);
		}

		public override string ToString ()
		{
			return "errorMessage(\"" + this.message + "\")";
		}
	}
}
