/*
 * Dispatches Storage.queueLengthStats on the unit's context. A transact space gets the stats block
 * expression, a nested transact sub-space gets an error message term, and every other context gets
 * the stats computation expression. Each branch builds a fresh wrapper and lets it produce the
 * derivative or gradient.
 */
using App.Evaluation;
using App.Expressions;
using CodeDomAdapters;
using ModelGraph;
using Expressions;

namespace ModelExpressions
{
    public class QueueLengthStatsBlock : ComputationFunction
    {
        private readonly Expression source;

        public QueueLengthStatsBlock(Expression source)
        {
            this.source = source;
        }

        public override Expression Derivative(DataUnit unit)
        {
            // The transact check comes first, so a context that is both transact and nested is
            // routed to the block expression rather than to the error.
            if (unit.GetContext().IsTransactSpace())
            {
                return new QualetoStorageQueueLengthStatsBlockExpression (source)
                    .Derivative (unit);
            }
            else if (unit.GetContext().IsNestedTransactSubSpace())
			{
				// Rejection is expressed as a returned ErrorMessage term rather than an exception,
				// so the dispatch itself never throws.
				return new ErrorMessage(
					"The Storage.queueLengthStats function cannot be nested within block computation");
			}
			else
			{
                // Reached only when the context is neither a transact space nor a nested
                // sub-space.
                return new QualetoStorageQueueLengthStatsComputationExpression (source)
                    .Derivative (unit);
			}
        }

        /// <summary>
        /// Uses the same three-way dispatch as Derivative, only delegating to Gradient,
        /// so both paths accept and reject the same contexts.
        /// </summary>
        public override Expression Gradient(DataUnit unit)
        {
            if (unit.GetContext().IsTransactSpace())
            {
                return new QualetoStorageQueueLengthStatsBlockExpression (source)
                    .Gradient (unit);
            }
            else if (unit.GetContext().IsNestedTransactSubSpace())
			{
				return new ErrorMessage(
					"The Storage.queueLengthStats function cannot be nested within block computation");
			}
			else
			{
                return new QualetoStorageQueueLengthStatsComputationExpression (source)
                    .Gradient (unit);
			}
        }

		public override string ToString()
		{
			return "Storage.queueLengthStats(" + source + ")";
		}
    }
}
