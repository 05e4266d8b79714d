/*
 * Wraps an inner operand together with an evaluation unit and reports the LeakFlow action shape
 * when the inner operand's kind targets a block handle. Translate and TranslateDirect each add the
 * unit to the caller's children and rebuild the expression around the translated inner operand.
 * Translate works with clones, while TranslateDirect shares the original unit. Code generation
 * passes straight through to the inner operand and does not use the unit.
 */
using System.CodeDom;

using A;
using CodeExpressions;
using C;
using ExpressionTree;
using a;
using ExpressionSemantics;
using d;
using ExpressionCompilation;
using Expressions;
using Translation;

namespace Blocks
{
	public partial class LeakFlowExpression : ComputedExpression
	{
		private global::ExpressionSemantics.EvalContext evaluationUnit;
		private global::ExpressionTree.Operand innerExpression;
		public LeakFlowExpression (Operand innerExpression, EvalContext evaluationUnit)
		{
			this.innerExpression = innerExpression;
			this.evaluationUnit = evaluationUnit;
		}

		public override Operand Translate(EvalContext unit)
		{
			// Clone is called twice, once for the caller's child list and once for the returned
			// expression, so neither shares this instance's unit object.
			unit.Children().Add(evaluationUnit.Clone());
			return new LeakFlowExpression(innerExpression.Translate(unit), evaluationUnit.Clone());
		}

		public override Operand TranslateDirect(EvalContext unit)
		{
			// The direct path adds the same unit object it passes to the new expression.
			unit.Children().Add(evaluationUnit);
			return new LeakFlowExpression(innerExpression.TranslateDirect(unit), evaluationUnit);
		}

		private ActionShape ShapeOrNothing(BlockHandle handle)
		{
			if (handle == null)
			{
				return ComputationNothing.Shape;
			}
			return ActionShape.LeakFlow;
		}

		private ActionShape ShapeOrError(BlockHandle handle)
		{
			if (handle == null)
			{
				throw new CompilationError(innerExpression);
			}
			return ActionShape.LeakFlow;
		}

		public override TypeRef ResultKind()
		{
			// When the target is not a BlockHandle, `as` gives null, which maps to the Nothing
			// shape instead of an error.
			return new TypeRef(ShapeOrNothing(innerExpression.ResultKind().Target() as BlockHandle));
		}

		public override TypeRef RequireKind()
		{
			// The required kind is strict: a non-handle target throws a CompilationError for the
			// inner expression.
			return new TypeRef(ShapeOrError(innerExpression.RequireKind().Target() as BlockHandle));
		}

		public override ValueExpression CreateCodeExpression()
		{
			// Casts through object to CellValue, so a code expression of another type fails here
			// at run time.
			return ((CellValue)(object)innerExpression.CreateCodeExpression()).ToValueExpression();
		}

		public override ValueExpression CreateCodeExpression(CodeExpression[] args)
		{
			return ((CellValue)(object)innerExpression.CreateCodeExpression(args)).ToValueExpression();
		}

		public override string ToString()
		{
			return "leakflow (" + innerExpression + ")";
		}
	}
}
