/*
 * Wraps one operand into a seize block node. GenerateChained returns a copy that holds the context
 * and the operand rewritten through g, while Generate ignores the operand and hands off to a new
 * ForwardBuilder. The operand's shape is tested with one rule in two modes: leniently for the
 * target entity, where a mismatch yields ComputationNothing.a, and strictly for the source entity,
 * where it throws "Expected the facility entity". ResolveBlock uses the stored context to choose
 * between a runtime SeizeBlock and an IdentityBlock.
 */
using System;
using System.CodeDom;

using a;
using ExpressionSemantics;
using A;
using CodeExpressions;
using C;
using ExpressionTree;
using d;
using ExpressionCompilation;
using Translation;

using AppExpr = App.Expressions;
using SeizeCode = D.v;

namespace BlockComputations
{

	public class SeizeBlock : ComputationBase
	{

		protected SeizeBlock(EvalContext unit, Operand expr) {
			this.unit = unit;
			this.expr = expr;
		}

		public SeizeBlock(Operand expr)
		{
			this.unit = null;
			this.expr = expr;
		}

		// Visitor

		public override ExpressionNode Generate(EvalContext unit)
		{
			return new ForwardBuilder().F(unit);
		}

		public override ExpressionNode GenerateChained(EvalContext unit)
		{
			return new SeizeBlock(unit, expr.g(unit));
		}

		// Identifier

		private ActionShape InferShape(ActionShape idn)
		{
			// The nested ifs have no braces. The result is aqi only when ActionShape.L holds and
			// idn.B() passes ProcessKind.a or ProcessKind.B; every other case falls through to the
			// final statement.
			if (ActionShape.L(idn))
				if (ProcessKind.a(idn.B()) || ProcessKind.B(idn.B()))
					return ActionShape.aqi;
			return ComputationNothing.a;
		}

		private ActionShape CheckShape(ActionShape idn)
		{
			if (ActionShape.L(idn))
				if (ProcessKind.a(idn.B()) || ProcessKind.B(idn.B()))
					return ActionShape.aqi;
			// The error is attached to the operand itself.
			throw new CompilationError(expr, "Expected the facility entity");
		}

		public override TypeRef ResolveTargetEntity()
		{
			return new TypeRef(InferShape(expr.v().A()));
		}

		// AST Constructors

		public override TypeRef ResolveSourceEntity()
		{
			return new TypeRef(CheckShape(expr.W().A()));
		}

		public override String BuildBindScript(string simulation)
		{
			// Binds the operand's script to r, passes r to SeizeBlock and wraps the result in
			// Return; the doubled braces are needed by String.Format.
			return String.Format(
				"simulation.Bind({0}, function(r) {{\n" +
				"  return simulation.Return (TranslationOptionModule.SeizeBlock(r));\n"+
				"}})",
				expr.a(simulation));
		}

		public override ValueExpression CreateExpression()
		{
			return new SeizeBlockExpression(this);
		}

		public override ValueExpression CreateExpression(CodeExpression[] args)
		{
			return new SeizeBlockExpression(this, args);
		}

		public override void EmitTypeMembers(CodeTypeMemberCollection body, GenOptions d) {}

		public override void EmitStatements(CodeStatementCollection body, GenOptions d) {}

		public override void EmitStatementsAt(CodeStatementCollection body, GenOptions d, int row) {}

		public override void EmitDeclarations(CodeStatementCollection body, GenOptions d) {}

		public override void EmitPostStatements(CodeStatementCollection body, GenOptions d) {}

		// LIFT

		public override Operand ResolveBlock()
		{
			// A null unit (from the public constructor) or one whose aC() is false gives a runtime
			// seize over the operand; otherwise the node resolves to an IdentityBlock.
			if (unit == null || !unit.aC())
				return new AppExpr.SeizeBlock(expr);
			else
				return new Blocks.IdentityBlock();
		}

		// Equivalence

		public override String ToString()
		{
			// An operand rendering as x gives "Block.seize(x)".
			return "Block.seize(" + expr + ")";
		}

		// Code

		protected class SeizeBlockExpression : CountExpressionBase, ValueExpression
		{
			public SeizeBlockExpression(SeizeBlock expr)
			{
				// Throws InvalidCastException when the operand's A() is not a BlockSourceInput;
				// the overload that takes arguments casts the same way.
				this.source = (BlockSourceInput)expr.expr.A();
			}

			public SeizeBlockExpression(SeizeBlock expr, CodeExpression[] args)
			{
				this.source = (BlockSourceInput)expr.expr.A(args);
			}

			// Fields

			BlockSourceInput source;

			// Code

			public virtual CodeExpression CreateCodeExpression()
			{
				return SeizeCode.A(source);
			}
		}

		// Fields

		EvalContext unit;
		Operand expr;
	}

}
