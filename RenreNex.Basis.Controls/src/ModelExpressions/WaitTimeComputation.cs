/*
 * Routes Storage.waitTime on the context: a transact space goes to WaitTimeTransactBlock, a nested
 * transact sub-space gets an error message term, and any other context goes to WaitTimeGenerator.
 * Derivative and Gradient share this dispatch.
 */
using App.Evaluation;
using App.Expressions;
using CodeDomAdapters;
using ModelGraph;

namespace ModelExpressions
{
    public class WaitTimeComputation : ComputationFunction
    {
        private readonly Expression source;

        public WaitTimeComputation(Expression source)
        {
            this.source = source;
        }

        public override Expression Derivative(DataUnit unit)
        {
            // Transact space is tested first, so a context with both flags takes the block path.
            if (unit.GetContext().IsTransactSpace())
            {
                return new WaitTimeTransactBlock (source)
                    .Derivative (unit);
            }
            else if (unit.GetContext().IsNestedTransactSubSpace())
			{
				// The error message is returned as a term rather than thrown.
				return new ErrorMessage(
					"The Storage.waitTime function cannot be nested within block computation");
			}
			else
			{
                // Reached only for contexts that are neither transact nor nested, which satisfies
                // the assert in WaitTimeGenerator.
                return new WaitTimeGenerator (source)
                    .Derivative (unit);
			}
        }

        public override Expression Gradient(DataUnit unit)
        {
            if (unit.GetContext().IsTransactSpace())
            {
                return new WaitTimeTransactBlock (source)
                    .Gradient (unit);
            }
            else if (unit.GetContext().IsNestedTransactSubSpace())
			{
				return new ErrorMessage(
					"The Storage.waitTime function cannot be nested within block computation");
			}
			else
			{
                return new WaitTimeGenerator (source)
                    .Gradient (unit);
			}
        }

		public override string ToString()
		{
			return "Storage.waitTime(" + source + ")";
		}
    }
}
