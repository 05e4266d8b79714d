using System;
using System.CodeDom;
using ExpressionSemantics;
using CodeExpressions;
using ExpressionTree;

namespace Expressions
{
	/// <summary>
	/// A function of the model language whose meaning depends on where it is applied. It has no
	/// type or code of its own: Translate and TranslateDirect turn it, for a unit, into the
	/// expression that stands for it there.
	/// </summary>
	public abstract class ExpressionTranslator : Operand
	{
		protected ExpressionTranslator ()
		{
		}

		public override ExpressionInfo ToConstant ()
		{
			return null;
		}

		public override TypeRef ResultKind ()
		{
			throw new InvalidOperationException (this + " must be translated before its type is known.");
		}

		public override TypeRef RequireKind ()
		{
			throw new InvalidOperationException (this + " must be translated before its type is known.");
		}

		public override string ToScript (string monad)
		{
			throw new InvalidOperationException (this + " must be translated before it is written.");
		}

		public override ValueExpression CreateCodeExpression ()
		{
			throw new InvalidOperationException (this + " must be translated before its code is generated.");
		}

		public override ValueExpression CreateCodeExpression (CodeExpression[] args)
		{
			throw new InvalidOperationException (this + " must be translated before its code is generated.");
		}
	}
}
