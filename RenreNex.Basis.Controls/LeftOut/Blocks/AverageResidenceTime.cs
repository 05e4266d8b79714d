/*
 * Translates the LinkChain.averageResidenceTime call according to the kind of space it appears in.
 * AverageResidenceTimeFunction checks the space: a transact space goes to
 * LinkChainAverageResidenceTime, a nested transact sub-space gets an error operand, and anything
 * else goes to AverageResidenceTimeExpression. That expression's Translate yields NaN. Its
 * TranslateDirect builds a derived space named from a per-instance counter and adds a
 * double-valued "(value)" unit whose body wraps the inner operand. It registers that unit as a
 * child of the caller's unit and returns a wrapper around it.
 */
using System.Diagnostics;

using C;
using ExpressionTree;
using a;
using ExpressionSemantics;
using Blocks;
using Expressions;
using StreamAndUnlinkExpressions;

namespace Blocks
{
	public partial class AverageResidenceTimeExpression : ExpressionTranslator
	{
		private global::ExpressionTree.Operand inner;
		private long sequenceNumber;
		public AverageResidenceTimeExpression (Operand inner)
		{
			this.inner = inner;
		}

		public override Operand Translate(EvalContext unit)
		{
			// The function class sends transact spaces elsewhere and rejects nested sub-spaces, so
			// this assertion checks that those cases never reach here.
			Trace.Assert(!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
			// Non-direct translation builds no child unit; it evaluates a NaN constant.
			return new DoubleConstant(double.NaN).Evaluate(unit);
		}

		public override Operand TranslateDirect(EvalContext unit)
		{
			Trace.Assert(!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");

			Space space = unit.Space;

			// Post-increment: the first direct translation on an instance uses 0 and the next uses
			// 1, so repeated calls on the same instance name their derived spaces differently.
			long number = sequenceNumber;
			sequenceNumber = number + 1L;

			EvalContext valueUnit = new BlockExpressions.DerivedSpace(space, "(link-chain-average-residence-time-" + number.ToString() + ")")
				.CreateUnit()
				.WithName("(value)");

			// The unit is added to the children before its kind and body are set, and the same
			// object is configured afterwards.
			unit.Children().Add(valueUnit);

			valueUnit.SetKind(ScalarKind.Double);
			valueUnit.SetBody((ExpressionNode)new global::BlockComputations.ExpressionWrapper(inner));

			return new global::App.Expressions.ExpressionWrapper(valueUnit);
		}

		public override string ToString()
		{
			return "LinkChain.averageResidenceTime(" + inner + ")";
		}
	}
}

namespace App.Queueing
{
	public partial class AverageResidenceTimeFunction : ExpressionTranslator
	{
		private global::ExpressionTree.Operand inner;
		public AverageResidenceTimeFunction (Operand inner)
		{
			this.inner = inner;
		}

		public override Operand Translate(EvalContext unit)
		{
			// The transact-space check comes before the nested sub-space check, so a transact
			// space never reaches the error branch.
			if (unit.Space.IsTransactSpace)
			{
				return new LinkChainAverageResidenceTime(inner).Translate(unit);
			}
			if (unit.Space.IsNestedTransactSubSpace())
			{
				// The error comes back as an operand and is not thrown.
				return new ExpressionErrors.ComputationException("The LinkChain.averageResidenceTime function cannot be nested within block computation");
			}
			return new AverageResidenceTimeExpression(inner).Translate(unit);
		}

		public override Operand TranslateDirect(EvalContext unit)
		{
			if (unit.Space.IsTransactSpace)
			{
				return new LinkChainAverageResidenceTime(inner).TranslateDirect(unit);
			}
			if (unit.Space.IsNestedTransactSubSpace())
			{
				return new ExpressionErrors.ComputationException("The LinkChain.averageResidenceTime function cannot be nested within block computation");
			}
			return new AverageResidenceTimeExpression(inner).TranslateDirect(unit);
		}

		public override string ToString()
		{
			return "LinkChain.averageResidenceTime(" + inner + ")";
		}
	}
}
