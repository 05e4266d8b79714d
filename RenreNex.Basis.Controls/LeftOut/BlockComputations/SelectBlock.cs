/*
 * Models a conditional block node with a condition and two branch operands. GenerateChained
 * rewrites all three operands for the same context, while Generate drops them and delegates to a
 * TerminateBlock. Shape checks run in the fixed order condition, true branch, false branch; the
 * lenient form returns ComputationNothing.a at the first failure, and the strict form throws a
 * CompilationError against that operand. The stored context decides in ResolveBlock whether a
 * runtime SelectBlock or BlockExpressions.i is produced. Code generation casts the condition and
 * the branches to different expression types.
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
using SelectCode = D.W;

namespace BlockComputations
{

	public class SelectBlock : ComputationBase
	{

		protected SelectBlock(EvalContext unit, Operand cond, Operand t, Operand f)
		{
			this.unit = unit;
			this.cond = cond;
			this.t = t;
			this.f = f;
		}

		public SelectBlock(Operand cond, Operand t, Operand f)
		{
			this.unit = null;
			this.cond = cond;
			this.t = t;
			this.f = f;
		}

		// Visitor

		public override ExpressionNode Generate(EvalContext unit)
		{
			// None of the three operands is kept; the result is whatever a new TerminateBlock
			// generates for the same context.
			return new StreamAndUnlinkExpressions.TerminateBlock().Generate(unit);
		}

		public override ExpressionNode GenerateChained(EvalContext unit)
		{
			// Each operand is rewritten with the same unit, in the order cond, t, f.
			return new SelectBlock(unit, cond.g(unit), t.g(unit), f.g(unit));
		}

		// Identifier

		private ActionShape InferShape(ActionShape condIdn, ActionShape tIdn, ActionShape fIdn)
		{
			// The first test that fails decides the result, so later operands are not examined.
			if (!ActionShape.B(condIdn))
				return ComputationNothing.a;
			if (!ActionShape.h(tIdn))
				return ComputationNothing.a;
			if (!ActionShape.h(fIdn))
				return ComputationNothing.a;
			return ActionShape.aqk;
		}

		private ActionShape CheckShape(ActionShape condIdn, ActionShape tIdn, ActionShape fIdn)
		{
			// The error goes to the first failing operand. A passing condition with both branches
			// failing reports t, not f.
			if (!ActionShape.B(condIdn))
				throw new CompilationError(cond, "Expected a scalar expression");
			if (!ActionShape.h(tIdn))
				throw new CompilationError(t, "Expected a block chain computation");
			if (!ActionShape.h(fIdn))
				throw new CompilationError(f, "Expected a block chain computation");
			return ActionShape.aqk;
		}

		public override TypeRef ResolveTargetEntity()
		{
			return new TypeRef(
				InferShape(cond.v().A(),
				  t.v().A(),
				  f.v().A()));
		}

		// AST Constructors

		public override TypeRef ResolveSourceEntity()
		{
			return new TypeRef(
				CheckShape(cond.W().A(),
				  t.W().A(),
				  f.W().A()));
		}

		public override String BuildBindScript(string simulation)
		{
			// Only the condition is bound, to c. Both branch scripts are spliced in as plain
			// values t and f, and the SelectBlock result is returned directly, without
			// simulation.Return. Braces are doubled for String.Format.
			return String.Format(
				"simulation.Bind({0}, function(c) {{\n" +
				"  var t = {1};\n" +
				"  var f = {2};\n"+
				"  return TranslationOptionModule.SelectBlock(c, t, f);\n"+
				"}})",
				cond.a(simulation), t.a(simulation), f.a(simulation));
		}

		public override ValueExpression CreateExpression()
		{
			return new SelectBlockExpression(this);
		}

		public override ValueExpression CreateExpression(CodeExpression[] args)
		{
			return new SelectBlockExpression(this, args);
		}

		public override void EmitTypeMembers(CodeTypeMemberCollection body, GenOptions d) {}

		public override void EmitStatements(CodeStatementCollection body, GenOptions d) {}

		public override void EmitStatementsAt(CodeStatementCollection body, GenOptions d, int row) {}

		public override void EmitDeclarations(CodeStatementCollection body, GenOptions d) {}

		public override void EmitPostStatements(CodeStatementCollection body, GenOptions d) {}

		// LIFT

		public override Operand ResolveBlock()
		{
			// A null unit or one whose aC() is false gives a runtime select over the three
			// operands; otherwise a new BlockExpressions.i is returned.
			if (unit == null || !unit.aC())
				return new AppExpr.SelectBlock(cond, t, f);
			else
				return new BlockExpressions.i();
		}

		// Equivalence

		public override String ToString()
		{
			// Operands c, a and b render as "Block.select (if c then a else b)".
			return "Block.select (if " + cond + " then " + t + " else " + f + ")";
		}

		// Code

		protected class SelectBlockExpression : CountExpressionBase, ValueExpression
		{
			public SelectBlockExpression(SelectBlock expr)
			{
				// The condition must yield an ArgumentExpression and each branch a
				// CountExpressionBase; any other type throws InvalidCastException here.
				this.cond = (ArgumentExpression)expr.cond.A();
				this.t = (CountExpressionBase)expr.t.A();
				this.f = (CountExpressionBase)expr.f.A();
			}

			public SelectBlockExpression(SelectBlock expr, CodeExpression[] args)
			{
				this.cond = (ArgumentExpression)expr.cond.A(args);
				this.t = (CountExpressionBase)expr.t.A(args);
				this.f = (CountExpressionBase)expr.f.A(args);
			}

			// Fields

			ArgumentExpression cond;
			CountExpressionBase t;
			CountExpressionBase f;

			// Code

			public virtual CodeExpression CreateCodeExpression()
			{
				// The condition supplies its code through l() and each branch through B(), in the
				// order cond, t, f.
				return SelectCode.A(cond.l(),
					t.B(),
					f.B());
			}
		}

		// Fields

		EvalContext unit;
		Operand cond;
		Operand t;
		Operand f;
	}
}
