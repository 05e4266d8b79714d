using System;

using App.Evaluation;
using App.Expressions;
using CodeDomAdapters;
using ModelGraph;

namespace Expressions
{
    /// <summary>
    /// Represents 'Storage.contentStats' function.
    /// </summary>
	public class ContentStatsFunction : ComputationFunction
	{
		private global::CodeDomAdapters.Expression Arg;
		/// <summary>
		/// Creates a new expression.
		/// </summary>
		/// <param name="expr">The storage</param>
		public ContentStatsFunction(Expression expr)
		{
			// The storage expression is not checked for null here.
			this.Arg = expr;
		}

        /// <summary>
        /// Computes the value of expression.
        /// </summary>
        /// <param name="context">The evaluation context.</param>
		public override Expression Derivative(DataUnit context)
		{
			// The computation test comes first, so a context that also reports itself as a block
			// still takes the transact form. Swapping the two tests changes which branch wins.
			if (context.GetContext().IsTransactSpace())
			{
				return new StorageContentStatsTransact(this.Arg).Derivative(context);

			// else if the expression is within the block computation				
			}
            else if (context.GetContext().IsLocked())
            {
                // The failure is returned as an ErrorMessage expression rather than thrown, so
                // callers receive it as the resolved value.
                return new ErrorMessage("The Storage.contentStats function cannot be nested within block computation");
            }
            else
            {
                // Any context that is neither computation nor block falls through to the
                // block-based form.
                return new StorageContentStatsBlock(this.Arg).Derivative(context);
            }
		}

        /// <summary>
        /// Computes the value of expression.
        /// </summary>
        /// <param name="context">The evaluation context.</param>
        public override Expression Gradient(DataUnit context)
        {
            // Keep these branches in step with Resolve, so a given context picks the same form
            // whether it is resolved now or deferred.
            if (context.GetContext().IsTransactSpace())
            {
                return new StorageContentStatsTransact(this.Arg).Gradient(context);

            // else if the expression is within the block computation				
            }
            else if (context.GetContext().IsLocked())
            {
                return new ErrorMessage("The Storage.contentStats function cannot be nested within block computation");
            }
            else
            {
                return new StorageContentStatsBlock(this.Arg).Gradient(context);
            }
        }

        /// <summary>
        /// Return a string representation of the expression.
        /// </summary>
        public override String ToString()
        {
            // String concatenation turns a null Arg into an empty string, giving
            // "Storage.contentStats()".
            return "Storage.contentStats(" + this.Arg + ")";
        }
	}

    /// <summary>
    /// Represents 'Storage.contentUtilisation' function.
    /// </summary>
    public class ContentUtilisationFunction : ComputationFunction
    {
        private global::CodeDomAdapters.Expression Arg;
        /// <summary>
        /// Creates a new expression.
        /// </summary>
        /// <param name="expr">The storage</param>
        public ContentUtilisationFunction(Expression expr)
        {
            this.Arg = expr;
        }

        /// <summary>
        /// Computes the value of expression.
        /// </summary>
        /// <param name="context">The evaluation context.</param>
        public override Expression Derivative(DataUnit context)
        {
            // The computation test must stay ahead of the block test, as in contentStats.
            if (context.GetContext().IsTransactSpace())
            {
                return new StorageContentUtilisationTransact(this.Arg).Derivative(context);

                // else if the expression is within the block computation				
            }
            else if (context.GetContext().IsLocked())
            {
                return new ErrorMessage("The Storage.contentUtilisation function cannot be nested within block computation");
            }
            else
            {
                return new StorageContentUtilisationBlock(this.Arg).Derivative(context);
            }
        }

        /// <summary>
        /// Computes the value of expression.
        /// </summary>
        /// <param name="context">The evaluation context.</param>
        public override Expression Gradient(DataUnit context)
        {
            // Mirrors Resolve branch for branch and must be changed together with it.
            if (context.GetContext().IsTransactSpace())
            {
                return new StorageContentUtilisationTransact(this.Arg).Gradient(context);

                // else if the expression is within the block computation				
            }
            else if (context.GetContext().IsLocked())
            {
                return new ErrorMessage("The Storage.contentUtilisation function cannot be nested within block computation");
            }
            else
            {
                return new StorageContentUtilisationBlock(this.Arg).Gradient(context);
            }
        }

        /// <summary>
        /// Return a string representation of the expression.
        /// </summary>
        public override String ToString()
        {
            return "Storage.contentUtilisation(" + this.Arg + ")";
        }
    }
}
