/*
 * Routes Storage.usedContent on the context: a transact space goes to UsedContentTransactBlock, a
 * nested transact sub-space gets an error message term, and any other context goes to
 * UsedContentGenerator. Derivative and Gradient share this dispatch.
 */
using App.Evaluation;
using App.Expressions;
using CodeDomAdapters;
using ModelGraph;

namespace ModelExpressions
{
    public class UsedContentComputation : ComputationFunction
    {
        private readonly Expression source;

        public UsedContentComputation(Expression source)
        {
            this.source = source;
        }

        public override Expression Derivative(DataUnit unit)
        {
            // The transact check comes first, so a context with both flags takes the block path.
            if (unit.GetContext().IsTransactSpace())
            {
                return new UsedContentTransactBlock (source)
                    .Derivative (unit);
            }
            else if (unit.GetContext().IsNestedTransactSubSpace())
			{
				// The error message is returned as the result term rather than thrown.
				return new ErrorMessage(
					"The Storage.usedContent function cannot be nested within block computation");
			}
			else
			{
                // Reached only for contexts that are neither transact nor nested, which satisfies
                // the assert in UsedContentGenerator.
                return new UsedContentGenerator (source)
                    .Derivative (unit);
			}
        }

        public override Expression Gradient(DataUnit unit)
        {
            if (unit.GetContext().IsTransactSpace())
            {
                return new UsedContentTransactBlock (source)
                    .Gradient (unit);
            }
            else if (unit.GetContext().IsNestedTransactSubSpace())
			{
				return new ErrorMessage(
					"The Storage.usedContent function cannot be nested within block computation");
			}
			else
			{
                return new UsedContentGenerator (source)
                    .Gradient (unit);
			}
        }

		public override string ToString()
		{
			return "Storage.usedContent(" + source + ")";
		}
    }
}
