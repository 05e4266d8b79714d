/*
 * Represents a two-operand normal(left, right) node and turns it into several output forms: a
 * space-bound copy, a type check, a JavaScript snippet, CodeDom members and statements, an operand
 * and text. The type checks accept only scalar operands and then report the fixed ScalarKind.ape
 * result. CodeDom statement and member emission is handed to NormalBlockCodeGen with the node's
 * space and both operands. The nested NormalBlockExpression builds value-level expressions the
 * same way, using the operands it read from the node when it was created.
 */
using System.CodeDom;
using System.Diagnostics;
using CodeContext = a.CodeContext;
using CodeExpressionInfo = a.CodeExpressionInfo;
using CodeGenContext = a.CodeGenContext;
using ScalarKind = ExpressionSemantics.ScalarKind;
using CodeExpressionResult = CodeExpressions.CodeExpressionResult;
using CodeVisitor = C.CodeVisitor;
using Expression = C.Expression;
using NormalBlockCodeGen = D.NormalBlockCodeGen;
using CodeEmitterBase = d.CodeEmitterBase;
using ExpressionException = d.ExpressionException;
using NormalBlockOperand = j.NormalBlockOperand;

namespace Distributions
{
	public partial class NormalBlock : global::Modules.NormalBlockBase
	{
		/// <summary>
		/// Space-bound constructor used by ApplyToSpace and ApplyToSpaceLazy; the public
		/// constructor below leaves the space to the base class's parameterless constructor.
		/// </summary>
		protected NormalBlock(CodeContext space, Expression left, Expression right)
			: base(space)
		{
			this.left = left;
			this.right = right;
		}

		public NormalBlock(Expression left, Expression right)
		{
			this.left = left;
			this.right = right;
		}

		/// <summary>
		/// Requires context.T().C(), checked through Trace.Assert, which stays in any build that
		/// defines TRACE. The operands are converted with G here and with g in the lazy form, and a
		/// new node is returned, so this node's fields are left as they were.
		/// </summary>
		public override CodeVisitor ApplyToSpace(CodeContext context)
		{
			Trace.Assert(context.T().C(), "unit.Space.IsTransactSpace");
			return new NormalBlock(context, left.G(context), right.G(context));
		}

		public override CodeVisitor ApplyToSpaceLazy(CodeContext context)
		{
			Trace.Assert(context.T().C(), "unit.Space.IsTransactSpace");
			return new NormalBlock(context, left.g(context), right.g(context));
		}

		/// <summary>
		/// Reports failure as CodeExpressionInfo.als instead of throwing; left is tested before
		/// right, and both must pass before the fixed ScalarKind.ape result is returned.
		/// </summary>
		public override CodeExpressionInfo TryEvaluate()
		{
			if (!left.v().b())
			{
				return CodeExpressionInfo.als;
			}
			if (!right.v().b())
			{
				return CodeExpressionInfo.als;
			}
			return new CodeExpressionInfo(ScalarKind.ape);
		}

		/// <summary>
		/// Throwing counterpart of TryEvaluate: the ExpressionException names the first operand
		/// that fails, so with both operands bad the error points at left.
		/// </summary>
		public override CodeExpressionInfo Evaluate()
		{
			if (!left.W().b())
			{
				throw new ExpressionException(left, "The argument must be a scalar expression");
			}
			if (!right.W().b())
			{
				throw new ExpressionException(right, "The argument must be a scalar expression");
			}
			return new CodeExpressionInfo(ScalarKind.ape);
		}

		public override string ToJavaScript(string name)
		{
			// Nests two simulation.Bind calls so that a and b are bound in order before the result
			// is returned; if left.a(name) gives X and right.a(name) gives Y, the text is
			// simulation.Bind(X, function(a) { return simulation.Bind(Y, function(b) { return ...;
			// }); }).
			return "simulation.Bind(" + left.a(name) + ", function(a) { return simulation.Bind(" + right.a(name) + ", function(b) { return " + JavaScriptResult() + "; }); })";
		}

		private string JavaScriptResult()
		{
			// The names a and b here must match the callback parameter names written by
			// ToJavaScript, or the generated script refers to unbound names.
			return "simulation.Return(TranslationOptionModule.NormalBlockExpression(a, b))";
		}

		public override CodeExpressionResult ToCodeValue()
		{
			return new NormalBlockExpression(this);
		}

		public override CodeExpressionResult ToCodeValueWithArgs(CodeExpression[] args)
		{
			return new NormalBlockExpression(this, args);
		}

		public override void GenerateMembers(CodeTypeMemberCollection members, CodeGenContext context)
		{
			NormalBlockCodeGen.A(members, context, space, left, right);
		}

		public override void GenerateStatements(CodeStatementCollection statements, CodeGenContext context)
		{
			NormalBlockCodeGen.A(statements, context, space, left, right);
		}

		public override void GenerateStatementAt(CodeStatementCollection statements, CodeGenContext context, int index)
		{
			NormalBlockCodeGen.A(statements, context, index, space, left, right);
		}

		public override void GenerateInit(CodeStatementCollection statements, CodeGenContext context)
		{
			NormalBlockCodeGen.a(statements, context, space, left, right);
		}

		public override void GenerateUpdate(CodeStatementCollection statements, CodeGenContext context)
		{
			NormalBlockCodeGen.B(statements, context, space, left, right);
		}

		public override Expression ToOperand()
		{
			return new NormalBlockOperand(left, right);
		}

		public override string ToString()
		{
			return "normal(" + left + ", " + right + ")";
		}

		protected partial class NormalBlockExpression : global::CodeGeneration.ExpressionBase, CodeEmitterBase, CodeExpressionResult
		{
			private System.CodeDom.CodeExpression[] args;
			private global::Distributions.NormalBlock owner;
			public NormalBlockExpression(NormalBlock owner)
				: this(owner, (CodeExpression[])null)
			{
			}

			/// <summary>
			/// Reads owner.left and owner.right once, so later Build calls use the operands the
			/// owner held at this point.
			/// </summary>
			public NormalBlockExpression(NormalBlock owner, CodeExpression[] args)
			{
				this.owner = owner;
				leftOperand = owner.left;
				rightOperand = owner.right;
				this.args = args;
			}

			/// <summary>
			/// Both args and owner.space.T().i() must be non-null; otherwise BuildArgExpression
			/// uses the NormalBlockCodeGen overload that takes only the space.
			/// </summary>
			private bool HasArgs()
			{
				return args != null && owner.space.T().i() != null;
			}

			/// <summary>
			/// Only BuildArgExpression consults args; the value, initial and unit builders always
			/// work from the space and the stored operands.
			/// </summary>
			public virtual CodeExpression BuildValueExpression()
			{
				return NormalBlockCodeGen.A(owner.space, leftOperand, rightOperand);
			}

			public virtual CodeExpression BuildInitialExpression()
			{
				return NormalBlockCodeGen.a(owner.space, leftOperand, rightOperand);
			}

			public virtual CodeExpression BuildUnitExpression()
			{
				return NormalBlockCodeGen.B(owner.space, leftOperand, rightOperand);
			}

			public virtual CodeExpression BuildArgExpression()
			{
				if (!HasArgs())
				{
					return NormalBlockCodeGen.A(owner.space);
				}
				return NormalBlockCodeGen.A(args, owner.space);
			}
		}
	}
}
