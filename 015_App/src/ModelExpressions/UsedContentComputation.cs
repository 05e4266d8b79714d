using App.Evaluation;
using App.Expressions;
using CodeDomAdapters;
using Core2;

namespace ModelExpressions
{
    /// <summary>
    /// Entry point for Storage.usedContent. It chooses among the block form, an error, and the
    /// generator by context.
    /// </summary>
    public class UsedContentComputation : ComputationFunction
    {
        private readonly Expression source;

        public UsedContentComputation(Expression source)
        {
            this.source = source;
        }

        public override Expression Evaluate(DataUnit unit)
        {
            // The transact check comes first, and the nested check applies only when it fails.
            if (unit.GetContext().IsTransactSpace())
            {
                return new UsedContentTransactBlock (source)
                    .Evaluate (unit);
            }
            else if (unit.GetContext().IsNestedTransactSubSpace())
			{
				// Nesting within a block computation is returned as an error value.
				return new ErrorMessage(
					"The Storage.usedContent function cannot be nested within block computation");
			}
			else
			{
                return new UsedContentGenerator (source)
                    .Evaluate (unit);
			}
        }

        public override Expression EvaluateInTransaction(DataUnit unit)
        {
            if (unit.GetContext().IsTransactSpace())
            {
                return new UsedContentTransactBlock (source)
                    .EvaluateInTransaction (unit);
            }
            else if (unit.GetContext().IsNestedTransactSubSpace())
			{
				return new ErrorMessage(
					"The Storage.usedContent function cannot be nested within block computation");
			}
			else
			{
                return new UsedContentGenerator (source)
                    .EvaluateInTransaction (unit);
			}
        }

		public override string ToString()
		{
			return "Storage.usedContent(" + source + ")";
		}
    }
}
