/*
 * A computation node that holds an operand and three evaluation contexts, and turns them into
 * other forms: a copy rebuilt for chaining, a script fragment, a code-expression wrapper, or a
 * lifted block. The script binds the operand's script to a delayed lookup keyed by the input
 * context. The wrapper reads the operand and the input context when it is built. All five CodeDom
 * emit methods add nothing. The nested entity unit stands in for the split context: it accepts
 * only that context when rebound, and it throws on cloning and on runtime-block creation.
 */
using System;
using System.CodeDom;
using System.Diagnostics;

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
using SplitCode = D.x;

namespace BlockComputations
{

	public class SplitBlock : ComputationBase
	{
		/// <summary>
		/// Stores the four values with no checks; unit is the context that GenerateChained asserts
		/// against and that ToString and ResolveBlock read.
		/// </summary>
		public SplitBlock(EvalContext unit, Operand expr, EvalContext toInp, EvalContext split)
		{
			this.unit = unit;
			this.expr = expr;
			this.toInp = toInp;
			this.split = split;
		}

		// Visitor

		public override ExpressionNode Generate(EvalContext unit)
		{
			return new ForwardBuilder().F(unit);
		}

		public override ExpressionNode GenerateChained(EvalContext unit)
		{
			// Only the context this block was built with may be passed. On a mismatch,
			// Trace.Assert reports through the trace listeners and the method carries on.
			Trace.Assert(ReferenceEquals(unit, this.unit), "unit == value");
			// The three calls on unit run before the copy is made, with toInp once and split
			// twice, in this order.
			unit.w().F(toInp);
			unit.w().F(split);
			unit.v().F(split);
			// The copy keeps all three contexts and swaps only the operand for its chained form;
			// this instance is left unchanged.
			return new SplitBlock(this.unit, expr.g(unit), toInp, split);
		}

		// Identifier

		public override TypeRef ResolveTargetEntity()
		{
			return new TypeRef(ActionShape.aqi);
		}

		// AST Constructors

		public override TypeRef ResolveSourceEntity()
		{
			return new TypeRef(ActionShape.aqi);
		}

		public override String BuildBindScript(string simulation)
		{
			// Doubled braces come out as literal braces in the script. Only {1} takes the
			// simulation argument, so the leading "simulation." text stays fixed: with "s", the
			// lookup reads "s.get_Map()" while the outer call still reads "simulation.Bind".
			return String.Format(
				"simulation.Bind({0}, function(n) {{\n" +
				"  var x = simulation.Delay(function() {{ return {1}.get_Map().eval().get_Item({2}); }});\n" +
				"  return simulation.Return(TranslationOptionModule.SplitBlock (n, x));\n"+
				"}})",
				expr.a(simulation), simulation, this.toInp.R());
		}

		public override ValueExpression CreateExpression()
		{
			return new SplitBlockExpression(this);
		}

		public override ValueExpression CreateExpression(CodeExpression[] args)
		{
			return new SplitBlockExpression(this, args);
		}

		public override void EmitTypeMembers(CodeTypeMemberCollection body, GenOptions d) {}

		public override void EmitStatements(CodeStatementCollection body, GenOptions d) {}

		public override void EmitStatementsAt(CodeStatementCollection body, GenOptions d, int row) {}

		public override void EmitDeclarations(CodeStatementCollection body, GenOptions d) {}

		public override void EmitPostStatements(CodeStatementCollection body, GenOptions d) {}

		// Equivalence

		public override String ToString()
		{
			// A zero from aB gives the fixed text; any other value defers to the unit's own S
			// text.
			if (unit.aB() == 0)
				return "split-block..";
			else
				return unit.S();
		}

		// LIFT

		public override Operand ResolveBlock()
		{
			// A null unit, or one whose aC is false, lifts to an AppExpr.SplitBlock built from the
			// operand and the input context; otherwise the block lifts to an identity block.
			if (unit == null || !unit.aC())
				return new AppExpr.SplitBlock(expr, ExpressionNode.A(toInp.Z()));
			else
				return new Blocks.IdentityBlock();
		}

		// Code

		protected class SplitBlockExpression : CountExpressionBase, ValueExpression
		{
			public SplitBlockExpression(SplitBlock expr)
			{
				// Both casts throw InvalidCastException if the parts are not of the expected
				// types.
				this.count = (ArgumentExpression)expr.expr.A();
				this.inputEntity = (CountExpressionBase)expr.toInp.Z().A();
			}

			public SplitBlockExpression(SplitBlock expr, CodeExpression[] args)
			{
				// Same as the constructor above, but both parts are built from the given argument
				// expressions.
				this.count = (ArgumentExpression)expr.expr.A(args);
				this.inputEntity = (CountExpressionBase)expr.toInp.Z().A(args);
			}

			// Fields

			ArgumentExpression count;
			CountExpressionBase inputEntity;

			// Code

			public virtual CodeExpression CreateCodeExpression()
			{
				// The count part goes first and the input part second.
				return SplitCode.A(count,
					inputEntity);
			}
		}

		public class SplitBlockEntityUnit : StreamAndUnlinkExpressions.InvokeBase
		{
			public SplitBlockEntityUnit(SplitBlock outer)
			{
				this.outer = outer;
			}

			// Visitor

			public override ExpressionNode CloneForUnit(EvalContext unit)
			{
				// Cloning is refused in every case.
				throw new InvalidOperationException();
			}

			public override ExpressionNode RebindToUnit(EvalContext unit)
			{
				// Rebinding is allowed only to the outer block's split context, and it returns
				// this same instance.
				Trace.Assert(ReferenceEquals(unit, this.outer.split), "unit == split.entity");
				return this;
			}

			// Identifier

			public override TypeRef GetEntryState()
			{
				return new TypeRef(ActionShape.aqf);
			}

			// AST Constructors

			public override TypeRef GetExitState()
			{
				return new TypeRef(ActionShape.aqf);
			}

			public override String ToScript(string simulation)
			{
				// The fragment is the same whatever simulation name is passed.
				return "simulation.Return(TranslationOptionModule.None())";
			}

			public override void EmitMembers(CodeTypeMemberCollection body, GenOptions d) {}

			public override void EmitStatements(CodeStatementCollection body, GenOptions d) {}

			public override void EmitIndexedStatements(CodeStatementCollection body, GenOptions d, int row) {}

			public override void EmitPrologue(CodeStatementCollection body, GenOptions d) {}

			public override void EmitEpilogue(CodeStatementCollection body, GenOptions d) {}

			// Equivalence

			public override String ToString()
			{
				return "(... the split block entity unit ...)";
			}

			// LIFT

			public override Operand CreateRuntimeBlock()
			{
				// This unit never yields a runtime block.
				throw new NotSupportedException();
			}

			// Fields

			public SplitBlock outer;
		}

		// Fields

		EvalContext unit;
		Operand expr;
		EvalContext toInp;
		EvalContext split;
	}
}
