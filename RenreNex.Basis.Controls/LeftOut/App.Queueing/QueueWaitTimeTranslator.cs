using System.Collections.Generic;
using C;
using ExpressionTree;
using a;
using ExpressionSemantics;
using F;
using ExpressionErrors;
using Expressions;

namespace App.Queueing
{
	/// <summary>
	/// Represents the Queue.waitTime function.
	/// </summary>
    public class QueueWaitTimeTranslator : ExpressionTranslator
	{
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public QueueWaitTimeTranslator(Operand argument)
		{
			A = argument;
		}

		/// <summary>
		/// Return the translated versions.
		/// </summary>
		public override Operand Translate(EvalContext context)
		{
			// Checked before j(), so when both hold, the transaction form is used and no error
			// results.
			if (context.T().C())
			{
				return new QueueWaitTimeInTransaction(A).Translate(context);
			}
			else if (context.T().j())
			{
				// The error is returned as the operand rather than thrown, so callers receive it
				// as the translation result.
				return new ComputationException("The Queue.waitTime function cannot be nested within block computation");
			}
			else
			{
				return new QueueWaitTimeBlock(A).Translate(context);
			}
		}

		/// Return the translated versions.
		public override Operand TranslateDirect(EvalContext context)
		{
			// Same branch order as Translate, but each form is reduced with ReduceBlock instead of
			// Reduce.
			if (context.T().C())
			{
				return new QueueWaitTimeInTransaction(A).TranslateDirect(context);
			}
			else if (context.T().j())
			{
				return new ComputationException("The Queue.waitTime function cannot be nested within block computation");
			}
			else
			{
				return new QueueWaitTimeBlock(A).TranslateDirect(context);
			}
		}

		/// <summary>
		/// Return a string representation of the object.
		/// </summary>
		public override string ToString()
		{
			return "Queue.waitTime(" + A + ")";
		}
	}
}
