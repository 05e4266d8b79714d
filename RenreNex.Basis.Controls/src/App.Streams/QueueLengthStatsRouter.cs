using App.Evaluation;
using App.Expressions;
using CodeDomAdapters;
using ModelGraph;

namespace App.Streams {
    /// <summary>
    /// A computation that creates and returns a statistics object
    /// for the queue length in chain.
    /// </summary>
    public class QueueLengthStatsRouter : ComputationFunction {

	private Expression argument;

	/// <summary>
	/// Create an instance of the computation.
	/// </summary>
	public QueueLengthStatsRouter(Expression p) {
	    this.argument = p;
	}

	/// <summary>
	/// Return a simulation value within the specified computation unit.
	/// </summary>
	public override Expression Derivative(DataUnit m) {
	    // The order matters: a transact space is checked first, then a nested sub-space, and
	    // everything else falls through to the chain variant.
	    if (m.GetContext().IsTransactSpace()) {
		return new LinkChainQueueLengthStats(argument).Derivative(m);
	    } else if (m.GetContext().IsNestedTransactSubSpace()) {
		// Returned as an expression rather than thrown, so the message travels with the result.
		return new ErrorMessage("The LinkChain.queueLengthStats function cannot be nested within block computation");
	    } else {
		return new QueueLengthStatsChain(argument).Derivative(m);
	    }
	}

	/// <summary>
	/// Return a simulation variable within the specified computation unit.
	/// </summary>
	public override Expression Gradient(DataUnit m) {
	    // Same three-way dispatch as Transform, so both paths reject the same contexts.
	    if (m.GetContext().IsTransactSpace()) {
		return new LinkChainQueueLengthStats(argument).Gradient(m);
	    } else if (m.GetContext().IsNestedTransactSubSpace()) {
		return new ErrorMessage("The LinkChain.queueLengthStats function cannot be nested within block computation");
	    } else {
		return new QueueLengthStatsChain(argument).Gradient(m);
	    }
	}

	/// <summary>
	/// Return the string representation of the object.
	/// </summary>
	public override string ToString() {
	    return "LinkChain.queueLengthStats(" + argument + ")";
	}

    }

}
