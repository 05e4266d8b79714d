/*
 * Turns the link-chain queue-length function into model units, choosing among three forms by the
 * unit's context. In a transact space it uses the plain queue-length form. In a nested transact
 * subspace it returns an error message. In any other context it uses the block form. Derivative
 * and Gradient make the same choice.
 */
using CodeDomAdapters;
using ModelGraph;

namespace App.Evaluation
{
	/// <summary>
	/// The number of transacts in a link chain: <c>LinkChain.queueLength</c>.
	/// </summary>
	public class SwishComputation : App.Expressions.ComputationFunction
	{
		private readonly Expression chain;

		public SwishComputation(Expression chain)
		{
			this.chain = chain;
		}

		public override Expression Derivative(DataUnit unit)
		{
			// The transact-space test comes first, so a context that passes both tests takes the
			// plain form and never gets the error.
			if (unit.GetContext().IsTransactSpace())
			{
				return new App.Streams.LinkChainQueueLength(this.chain).Derivative(unit);
			}
			if (unit.GetContext().IsNestedTransactSubSpace())
			{
				// An error expression is returned instead of an exception being thrown.
				return new ErrorMessage("The LinkChain.queueLength function cannot be nested within block computation");
			}
			return new App.Streams.LinkChainQueueLengthBlock(this.chain).Derivative(unit);
		}

		public override Expression Gradient(DataUnit unit)
		{
			if (unit.GetContext().IsTransactSpace())
			{
				return new App.Streams.LinkChainQueueLength(this.chain).Gradient(unit);
			}
			if (unit.GetContext().IsNestedTransactSubSpace())
			{
				return new ErrorMessage("The LinkChain.queueLength function cannot be nested within block computation");
			}
			return new App.Streams.LinkChainQueueLengthBlock(this.chain).Gradient(unit);
		}

		public override string ToString()
		{
			return "LinkChain.queueLength(" + this.chain + ")";
		}
	}
}
