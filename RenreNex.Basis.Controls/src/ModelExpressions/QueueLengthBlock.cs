/*
 * Dispatches Storage.queueLength on the unit's context. A transact space gets the block
 * expression, a nested transact sub-space gets an error message term, and any other context gets
 * the computation expression. Derivative and Gradient use the same three branches.
 */
using App.Evaluation;
using App.Expressions;
using CodeDomAdapters;
using ModelGraph;
using Expressions;

namespace ModelExpressions
{
    public class QueueLengthBlock : ComputationFunction
    {
        private readonly Expression source;

        public QueueLengthBlock(Expression source)
        {
            this.source = source;
        }

        public override Expression Derivative(DataUnit unit)
        {
            // IsTransactSpace is tested first, so a context that reports both flags takes the
            // block path, not the error path.
            if (unit.GetContext().IsTransactSpace())
            {
                return new QualetoStorageQueueLengthBlockExpression (source)
                    .Derivative (unit);
            }
            else if (unit.GetContext().IsNestedTransactSubSpace())
			{
				// The error is returned as an expression rather than thrown, so the caller
				// receives it as the resulting term.
				return new ErrorMessage(
					"The Storage.queueLength function cannot be nested within block computation");
			}
			else
			{
                // Any context that is neither transact nor nested gets the computation form, and
                // that form's own Derivative produces the result.
                return new QualetoStorageQueueLengthComputationExpression (source)
                    .Derivative (unit);
			}
        }

        public override Expression Gradient(DataUnit unit)
        {
            if (unit.GetContext().IsTransactSpace())
            {
                return new QualetoStorageQueueLengthBlockExpression (source)
                    .Gradient (unit);
            }
            else if (unit.GetContext().IsNestedTransactSubSpace())
			{
				return new ErrorMessage(
					"The Storage.queueLength function cannot be nested within block computation");
			}
			else
			{
                return new QualetoStorageQueueLengthComputationExpression (source)
                    .Gradient (unit);
			}
        }

		public override string ToString()
		{
			return "Storage.queueLength(" + source + ")";
		}
    }
}
