/*
 * Models a normalParam node with two operands and no fallback, converting it into a space-bound
 * copy, type checks, JavaScript, CodeDom output, an operand and text. Both constructors set the
 * fallback to null, so the NormalCodeGen calls receive a null fallback. Operand checks run before
 * the base class's TryEvaluate or Evaluate. The nested NormalParamExpression builds value-level
 * expressions from the owner's space, adding args only when both they and owner.space.T().i() are
 * present.
 */
using System.CodeDom;
using CodeContext = a.CodeContext;
using CodeExpressionInfo = a.CodeExpressionInfo;
using CodeGenContext = a.CodeGenContext;
using CodeExpressionResult = CodeExpressions.CodeExpressionResult;
using CodeVisitor = C.CodeVisitor;
using Expression = C.Expression;
using NormalCodeGen = D.NormalCodeGen;
using CodeEmitterBase = d.CodeEmitterBase;
using ExpressionException = d.ExpressionException;
using NormalParamOperand = j.NormalParamOperand;

namespace Distributions
{
	public partial class NormalParamBlock : global::Modules.NormalParamBase
	{
		/// <summary>
		/// Space-bound constructor used by ApplyToSpace and ApplyToSpaceLazy; like the public
		/// constructor it clears the fallback explicitly rather than relying on the base class.
		/// </summary>
		protected NormalParamBlock(CodeContext space, Expression first, Expression second)
			: base(space)
		{
			this.first = first;
			this.second = second;
			fallback = null;
		}

		public NormalParamBlock(Expression first, Expression second)
		{
			this.first = first;
			this.second = second;
			fallback = null;
		}

		/// <summary>
		/// With no fallback to carry over, the copy needs only the two converted operands,
		/// converted with G here and with g in the lazy form.
		/// </summary>
		public override CodeVisitor ApplyToSpace(CodeContext context)
		{
			Expression firstCopy;
			Expression secondCopy;
			firstCopy = first.G(context);
			secondCopy = second.G(context);
			return new NormalParamBlock(context, firstCopy, secondCopy);
		}

		public override CodeVisitor ApplyToSpaceLazy(CodeContext context)
		{
			Expression firstCopy;
			Expression secondCopy;
			firstCopy = first.g(context);
			secondCopy = second.g(context);
			return new NormalParamBlock(context, firstCopy, secondCopy);
		}

		/// <summary>
		/// Fails with CodeExpressionInfo.als on the first non-scalar operand, testing first before
		/// second, and consults the base class only when both pass.
		/// </summary>
		public override CodeExpressionInfo TryEvaluate()
		{
			if (!first.v().b())
			{
				return CodeExpressionInfo.als;
			}
			if (!second.v().b())
			{
				return CodeExpressionInfo.als;
			}
			return base.TryEvaluate();
		}

		/// <summary>
		/// Same order as TryEvaluate, but the ExpressionException points at the offending operand
		/// instead of returning CodeExpressionInfo.als.
		/// </summary>
		public override CodeExpressionInfo Evaluate()
		{
			if (!first.W().b())
			{
				throw new ExpressionException(first, "The argument must be a scalar expression");
			}
			if (!second.W().b())
			{
				throw new ExpressionException(second, "The argument must be a scalar expression");
			}
			return base.Evaluate();
		}

		public override string ToJavaScript(string name)
		{
			// Same mu and nu binding as the init form; only the final call differs,
			// TranslationOptionModule.NormalParam in JavaScriptResult.
			return "simulation.Bind(" + first.a(name) + ", function(mu) { return simulation.Bind(" + second.a(name) + ", function(nu) { return " + JavaScriptResult() + "; }); })";
		}

		private string JavaScriptResult()
		{
			return "simulation.Return(TranslationOptionModule.NormalParam(mu, nu))";
		}

		public override CodeExpressionResult ToCodeValue()
		{
			return new NormalParamExpression(this);
		}

		public override CodeExpressionResult ToCodeValueWithArgs(CodeExpression[] args)
		{
			return new NormalParamExpression(this, args);
		}

		public override void GenerateMembers(CodeTypeMemberCollection members, CodeGenContext context)
		{
			NormalCodeGen.A(members, context, space, first, second, fallback);
		}

		public override void GenerateStatements(CodeStatementCollection statements, CodeGenContext context)
		{
			NormalCodeGen.A(statements, context, space, first, second, fallback);
		}

		public override void GenerateStatementAt(CodeStatementCollection statements, CodeGenContext context, int index)
		{
		}

		public override void GenerateInit(CodeStatementCollection statements, CodeGenContext context)
		{
		}

		public override void GenerateUpdate(CodeStatementCollection statements, CodeGenContext context)
		{
			NormalCodeGen.B(statements, context, space, first, second, fallback);
		}

		/// <summary>
		/// Unlike NormalInitBlock, the operand is never wrapped and carries only the two operands.
		/// </summary>
		public override Expression ToOperand()
		{
			return new NormalParamOperand(first, second);
		}

		public override string ToString()
		{
			// With operands 1 and 2 this prints normalParam(1, 2), whatever the space is.
			return "normalParam(" + first + ", " + second + ")";
		}

		protected partial class NormalParamExpression : global::CodeGeneration.ExpressionBase, CodeEmitterBase, CodeExpressionResult
		{
			private System.CodeDom.CodeExpression[] args;
			private global::Distributions.NormalParamBlock owner;
			public NormalParamExpression(NormalParamBlock owner)
				: this(owner, (CodeExpression[])null)
			{
			}

			public NormalParamExpression(NormalParamBlock owner, CodeExpression[] args)
			{
				this.owner = owner;
				this.args = args;
			}

			/// <summary>
			/// args count only when owner.space.T().i() is also non-null; otherwise each builder
			/// below uses the space-only NormalCodeGen overload.
			/// </summary>
			private bool HasArgs()
			{
				return args != null && owner.space.T().i() != null;
			}

			public virtual CodeExpression BuildValueExpression()
			{
				if (!HasArgs())
				{
					return NormalCodeGen.A(owner.space);
				}
				return NormalCodeGen.A(args, owner.space);
			}

			public virtual CodeExpression BuildInitialExpression()
			{
				if (!HasArgs())
				{
					return NormalCodeGen.a(owner.space);
				}
				return NormalCodeGen.a(args, owner.space);
			}

			public virtual CodeExpression BuildUnitExpression()
			{
				if (!HasArgs())
				{
					return NormalCodeGen.B(owner.space);
				}
				return NormalCodeGen.B(args, owner.space);
			}

			public virtual CodeExpression BuildArgExpression()
			{
				if (!HasArgs())
				{
					return NormalCodeGen.b(owner.space);
				}
				return NormalCodeGen.b(args, owner.space);
			}
		}
	}
}
