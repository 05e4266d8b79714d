/*
 * Models a normal node with two operands plus an optional fallback expression held by the base
 * class, and turns it into a space-bound copy, type checks, JavaScript, CodeDom output, an operand
 * and text. The operand checks mirror the other normal nodes, but a passing check hands over to
 * the base class's TryEvaluate or Evaluate. CodeDom members and statements come from NormalCodeGen
 * with the space, both operands and the fallback. The nested NormalInitExpression builds
 * value-level expressions from the owner's space alone, adding args only when they are usable.
 */
using System.CodeDom;
using CodeContext = a.CodeContext;
using CodeExpressionInfo = a.CodeExpressionInfo;
using CodeGenContext = a.CodeGenContext;
using CodeExpressionResult = CodeExpressions.CodeExpressionResult;
using CodeVisitor = C.CodeVisitor;
using Expression = C.Expression;
using NormalCodeGen = D.NormalCodeGen;
using ExpressionWrapper = Blocks.ExpressionWrapper;
using CodeEmitterBase = d.CodeEmitterBase;
using ExpressionException = d.ExpressionException;
using NormalBlockOperand = j.NormalBlockOperand;

namespace Distributions
{
	public partial class NormalInitBlock : global::Modules.NormalInitBase
	{
		/// <summary>
		/// Space-bound constructor used by ApplyToSpace and ApplyToSpaceLazy; the fallback goes to
		/// the base constructor together with the space and may be null.
		/// </summary>
		protected NormalInitBlock(CodeContext space, Expression first, Expression second, Expression fallback)
			: base(space, fallback)
		{
			this.first = first;
			this.second = second;
		}

		/// <summary>
		/// No fallback is given here, so the base class's parameterless constructor is used.
		/// </summary>
		public NormalInitBlock(Expression first, Expression second)
		{
			this.first = first;
			this.second = second;
		}

		public NormalInitBlock(Expression first, Expression second, Expression fallback)
			: base(fallback)
		{
			this.first = first;
			this.second = second;
		}

		public override CodeVisitor ApplyToSpace(CodeContext context)
		{
			Expression firstCopy;
			Expression secondCopy;
			firstCopy = first.G(context);
			secondCopy = second.G(context);
			// A null fallback stays null in the new node instead of being converted, which keeps
			// the two-argument text form in ToString for the copy.
			if (fallback == null)
			{
				return new NormalInitBlock(context, firstCopy, secondCopy, (Expression)null);
			}
			return new NormalInitBlock(context, firstCopy, secondCopy, fallback.g(context));
		}

		public override CodeVisitor ApplyToSpaceLazy(CodeContext context)
		{
			Expression firstCopy;
			Expression secondCopy;
			// The lazy form converts the operands with g rather than G; the fallback handling is
			// the same as in ApplyToSpace.
			firstCopy = first.g(context);
			secondCopy = second.g(context);
			if (fallback == null)
			{
				return new NormalInitBlock(context, firstCopy, secondCopy, (Expression)null);
			}
			return new NormalInitBlock(context, firstCopy, secondCopy, fallback.g(context));
		}

		/// <summary>
		/// The base class is consulted only after both operands pass the scalar test; a failure
		/// returns CodeExpressionInfo.als without calling it, and the fallback is not tested here.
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
		/// Throws for the first non-scalar operand, first before second, before the base class's
		/// Evaluate gets a chance to run.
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
			// Binds first to mu and then second to nu before the result from JavaScriptResult is
			// returned; the fallback takes no part in the JavaScript form.
			return "simulation.Bind(" + first.a(name) + ", function(mu) { return simulation.Bind(" + second.a(name) + ", function(nu) { return " + JavaScriptResult() + "; }); })";
		}

		private string JavaScriptResult()
		{
			// mu and nu must match the callback parameter names written by ToJavaScript.
			return "simulation.Return(TranslationOptionModule.Normal(mu, nu))";
		}

		public override CodeExpressionResult ToCodeValue()
		{
			return new NormalInitExpression(this);
		}

		public override CodeExpressionResult ToCodeValueWithArgs(CodeExpression[] args)
		{
			return new NormalInitExpression(this, args);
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
			NormalCodeGen.A(statements, context, index, space, first, second, fallback);
		}

		public override void GenerateInit(CodeStatementCollection statements, CodeGenContext context)
		{
			NormalCodeGen.a(statements, context, space, first, second, fallback);
		}

		public override void GenerateUpdate(CodeStatementCollection statements, CodeGenContext context)
		{
			NormalCodeGen.B(statements, context, space, first, second, fallback);
		}

		public override Expression ToOperand()
		{
			// The same space.aC() test picks the init text in ToString; here it wraps the operand,
			// which carries the fallback as well as both operands.
			if (space.aC())
			{
				return new ExpressionWrapper(new NormalBlockOperand(first, second, fallback));
			}
			return new NormalBlockOperand(first, second, fallback);
		}

		public override string ToString()
		{
			string text;
			// text is the parenthesised argument list: with first 1, second 2 and fallback 0 it is
			// (1, 2, 0), and without a fallback it is (1, 2).
			if (fallback == null)
			{
				text = "(" + first + ", " + second + ")";
			}
			else
			{
				text = "(" + first + ", " + second + ", " + fallback + ")";
			}
			// The checks run in order, so aC() wins over ac(). For arguments (1, 2), a null space
			// gives normal (1, 2), and aC() gives init (normal:R (1, 2)) where R is space.R(). The
			// ac() case uses the R() of space.aD() instead of space itself.
			if (space == null)
			{
				return "normal " + text;
			}
			if (space.aC())
			{
				return "init (normal:" + space.R().ToString() + " " + text + ")";
			}
			if (space.ac())
			{
				return "normal:" + space.aD().R().ToString() + " " + text;
			}
			return "normal:" + space.R().ToString() + " " + text;
		}

		protected partial class NormalInitExpression : global::CodeGeneration.ExpressionBase, CodeEmitterBase, CodeExpressionResult
		{
			private System.CodeDom.CodeExpression[] args;
			private global::Distributions.NormalInitBlock owner;
			/// <summary>
			/// Unlike NormalBlockExpression, this keeps no operands; all output is built from
			/// owner.space and args.
			/// </summary>
			public NormalInitExpression(NormalInitBlock owner)
				: this(owner, (CodeExpression[])null)
			{
			}

			public NormalInitExpression(NormalInitBlock owner, CodeExpression[] args)
			{
				this.owner = owner;
				this.args = args;
			}

			/// <summary>
			/// Every builder below checks this: with args null or owner.space.T().i() null the
			/// space-only NormalCodeGen overload is used, and otherwise the one taking args.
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
