using System.CodeDom;

using A;
using C;
using a;
using d;
using Expressions;
using Translation;

namespace Blocks
{
	public partial class LeakFlowExpression : ComputedExpression
	{
		public LeakFlowExpression (Operand innerExpression, EvalContext evaluationUnit)
		{
			this.innerExpression = innerExpression;
			this.evaluationUnit = evaluationUnit;
		}

		public override Operand ApplyNested(EvalContext unit)
		{
			// Nested application hands a separate clone to the parent's children and another to
			// the new node, so neither shares this node's unit.
			unit.Children().Add(evaluationUnit.Clone());
			return new LeakFlowExpression(innerExpression.ApplyNested(unit), evaluationUnit.Clone());
		}

		public override Operand ApplyFlat(EvalContext unit)
		{
			// Flat application shares the same unit instance between the parent's children and the
			// new node.
			unit.Children().Add(evaluationUnit);
			return new LeakFlowExpression(innerExpression.ApplyFlat(unit), evaluationUnit);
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

		public override TypeRef ResolveValue()
		{
			// A value that is not a block handle falls back to the nothing shape here, while the
			// strict variant throws instead.
			return new TypeRef(ShapeOrNothing(innerExpression.ResolveValue().Target() as BlockHandle));
		}

		public override TypeRef ResolveStrictValue()
		{
			return new TypeRef(ShapeOrError(innerExpression.ResolveStrictValue().Target() as BlockHandle));
		}

		public override ValueExpression GetScalarValue()
		{
			return ((CellValue)(object)innerExpression.GetScalarValue()).ToValueExpression();
		}

		public override ValueExpression GetCallValue(CodeExpression[] args)
		{
			return ((CellValue)(object)innerExpression.GetCallValue(args)).ToValueExpression();
		}

		public override string ToString()
		{
			return "leakflow (" + innerExpression + ")";
		}
	}
}
