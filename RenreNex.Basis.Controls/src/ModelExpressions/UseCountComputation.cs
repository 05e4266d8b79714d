/*
 * Routes Storage.useCount on the context: a transact space goes to UseCountTransactBlock, a nested
 * transact sub-space gets an error message term, and any other context goes to UseCountGenerator.
 * Derivative and Gradient share this dispatch.
 */
using App.Evaluation;
using App.Expressions;
using CodeDomAdapters;
using ModelGraph;

namespace ModelExpressions
{
    public class UseCountComputation : ComputationFunction
    {
        private readonly Expression source;

        public UseCountComputation(Expression source)
        {
            this.source = source;
        }

        public override Expression Derivative(DataUnit unit)
        {
            // Transact space is tested first, so a context with both flags takes the block path.
            if (unit.GetContext().IsTransactSpace())
            {
                return new UseCountTransactBlock (source)
                    .Derivative (unit);
            }
            else if (unit.GetContext().IsNestedTransactSubSpace())
			{
				// The error message is returned as a term rather than thrown.
				return new ErrorMessage(
					"The Storage.useCount function cannot be nested within block computation");
			}
			else
			{
                // Reached only for contexts that are neither transact nor nested, which satisfies
                // the assert in UseCountGenerator.
                return new UseCountGenerator (source)
                    .Derivative (unit);
			}
        }

        public override Expression Gradient(DataUnit unit)
        {
            if (unit.GetContext().IsTransactSpace())
            {
                return new UseCountTransactBlock (source)
                    .Gradient (unit);
            }
            else if (unit.GetContext().IsNestedTransactSubSpace())
			{
				return new ErrorMessage(
					"The Storage.useCount function cannot be nested within block computation");
			}
			else
			{
                return new UseCountGenerator (source)
                    .Gradient (unit);
			}
        }

		public override string ToString()
		{
			return "Storage.useCount(" + source + ")";
		}
    }
}
