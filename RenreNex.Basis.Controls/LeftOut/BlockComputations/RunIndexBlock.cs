/*
 * Models a run-index node with no operands, so its shapes, script and runtime operand don't depend
 * on any input. Generate and GenerateChained both return a new node that holds the given context,
 * and that context is read only when RunIndexBlockExpressions builds code from it. Both shape
 * queries give ActionShape.apx, and the bind script is a fixed call.
 */
using System;
using System.CodeDom;

using a;
using ExpressionSemantics;
using A;
using CodeExpressions;
using B;
using C;
using ExpressionTree;
using d;
using ExpressionCompilation;
using Translation;

using AppExpr = App.Expressions;
using RunIndexCode = D.u;

namespace BlockComputations
{

	public class RunIndexBlock : ComputationBase
	{
		public RunIndexBlock()
		{
			// A node built this way passes a null unit into RunIndexBlockExpressions and so on to
			// RunIndexCode.A.
			unit = null;
		}

		private RunIndexBlock(EvalContext unit)
		{
			this.unit = unit;
		}

		// Visitor

		public override ExpressionNode Generate(EvalContext unit)
		{
			return new RunIndexBlock(unit);
		}

		public override ExpressionNode GenerateChained(EvalContext unit)
		{
			return new RunIndexBlock(unit);
		}

		// Identifier

		public override TypeRef ResolveTargetEntity()
		{
			return new TypeRef(ActionShape.apx);
		}

		// AST Constructors

		public override TypeRef ResolveSourceEntity()
		{
			return new TypeRef(ActionShape.apx);
		}

		public override String BuildBindScript(string simulation)
		{
			// String.Format gets no arguments and the simulation parameter is unused, but the text
			// is still parsed as a format, so any brace added to it must be doubled.
			return String.Format("simulation.Return(TranslationOptionModule.RunIndex())");
		}

		public override ValueExpression CreateExpression()
		{
			return new RunIndexBlockExpressions(unit);
		}

		public override ValueExpression CreateExpression(CodeExpression[] args)
		{
			// The arguments are ignored, so both overloads give the same expression.
			return new RunIndexBlockExpressions(unit);
		}

		public override void EmitTypeMembers(CodeTypeMemberCollection body, GenOptions d) {}

		public override void EmitStatements(CodeStatementCollection body, GenOptions d) {}

		public override void EmitStatementsAt(CodeStatementCollection body, GenOptions d, int row) {}

		public override void EmitDeclarations(CodeStatementCollection body, GenOptions d) {}

		public override void EmitPostStatements(CodeStatementCollection body, GenOptions d) {}

		// Equivalence

		public override String ToString()
		{
			return "runIndex";
		}

		// LIFT

		public override Operand ResolveBlock()
		{
			// Every call returns a new AppExpr.RunIndexBlock, whatever unit holds.
			return new AppExpr.RunIndexBlock();
		}

		// Code

		protected class RunIndexBlockExpressions : ArgumentExpression, ValueExpression
		{
			public RunIndexBlockExpressions(EvalContext unit)
			{
				this.unit = unit;
			}

			public virtual CodeExpression CreateValueExpression()
			{
				// All three forms start from RunIndexCode.A(unit). The value form wraps it with
				// Moments.A, the alternate form with Moments.B, and the plain form returns it
				// unwrapped.
				return Moments.A(RunIndexCode.A(unit));
			}

			public virtual CodeExpression CreatePlainExpression()
			{
				return RunIndexCode.A(unit);
			}

			public virtual CodeExpression CreateAlternateExpression()
			{
				return Moments.B(RunIndexCode.A(unit));
			}

			// Fields

			EvalContext unit;
		}

		// Fields

		EvalContext unit;
	}

}
