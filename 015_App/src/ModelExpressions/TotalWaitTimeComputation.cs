using App.Evaluation;
using App.Expressions;
using CodeDomAdapters;
using Core2;

namespace ModelExpressions
{
    /// <summary>
    /// Entry point for Storage.totalWaitTime. It picks the transact block, an error, or the
    /// generator according to the evaluation context.
    /// </summary>
    public class TotalWaitTimeComputation : ComputationFunction
    {
        private readonly Expression source;

        public TotalWaitTimeComputation(Expression source)
        {
            this.source = source;
        }

        public override Expression Evaluate(DataUnit unit)
        {
            // Order matters here: transact space is tested before the nested sub-space.
            if (unit.GetContext().IsTransactSpace())
            {
                return new TotalWaitTimeTransactBlock (source)
                    .Evaluate (unit);
            }
            else if (unit.GetContext().IsNestedTransactSubSpace())
			{
				// Nesting is rejected with a returned error value instead of an exception.
				return new ErrorMessage(
					"The Storage.totalWaitTime function cannot be nested within block computation");
			}
			else
			{
                return new TotalWaitTimeGenerator (source)
                    .Evaluate (unit);
			}
        }

        /// <summary>
        /// Mirrors Evaluate, so both evaluation paths make the same choice.
        /// </summary>
        public override Expression EvaluateInTransaction(DataUnit unit)
        {
            if (unit.GetContext().IsTransactSpace())
            {
                return new TotalWaitTimeTransactBlock (source)
                    .EvaluateInTransaction (unit);
            }
            else if (unit.GetContext().IsNestedTransactSubSpace())
			{
				return new ErrorMessage(
					"The Storage.totalWaitTime function cannot be nested within block computation");
			}
			else
			{
                return new TotalWaitTimeGenerator (source)
                    .EvaluateInTransaction (unit);
			}
        }

		public override string ToString()
		{
			return "Storage.totalWaitTime(" + source + ")";
		}
    }
}
