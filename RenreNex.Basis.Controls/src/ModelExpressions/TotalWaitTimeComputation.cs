/*
 * Routes Storage.totalWaitTime on the context: a transact space goes to
 * TotalWaitTimeTransactBlock, a nested transact sub-space gets an error message term, and any
 * other context goes to TotalWaitTimeGenerator. Derivative and Gradient share this dispatch.
 */
using App.Evaluation;
using App.Expressions;
using CodeDomAdapters;
using ModelGraph;

namespace ModelExpressions
{
    public class TotalWaitTimeComputation : ComputationFunction
    {
        private readonly Expression source;

        public TotalWaitTimeComputation(Expression source)
        {
            this.source = source;
        }

        public override Expression Derivative(DataUnit unit)
        {
            // Transact space is checked before nesting, so a context with both flags goes to the
            // block.
            if (unit.GetContext().IsTransactSpace())
            {
                return new TotalWaitTimeTransactBlock (source)
                    .Derivative (unit);
            }
            else if (unit.GetContext().IsNestedTransactSubSpace())
			{
				// The error message is returned as the result term rather than thrown.
				return new ErrorMessage(
					"The Storage.totalWaitTime function cannot be nested within block computation");
			}
			else
			{
                // Reached only when the context is neither transact nor nested, which satisfies
                // the Trace.Assert in TotalWaitTimeGenerator.
                return new TotalWaitTimeGenerator (source)
                    .Derivative (unit);
			}
        }

        public override Expression Gradient(DataUnit unit)
        {
            if (unit.GetContext().IsTransactSpace())
            {
                return new TotalWaitTimeTransactBlock (source)
                    .Gradient (unit);
            }
            else if (unit.GetContext().IsNestedTransactSubSpace())
			{
				return new ErrorMessage(
					"The Storage.totalWaitTime function cannot be nested within block computation");
			}
			else
			{
                return new TotalWaitTimeGenerator (source)
                    .Gradient (unit);
			}
        }

		public override string ToString()
		{
			return "Storage.totalWaitTime(" + source + ")";
		}
    }
}
