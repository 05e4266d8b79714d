using System.Diagnostics;
using App.Blocks;
using App.Evaluation;
using App.Expressions;
using App.Facility;
using App.FunctionTerms;
using CodeDomAdapters;
using ModelGraph;
using Expressions;
using Models;

namespace App.Streams {
    /// <summary>
    /// A computation that creates and returns a statistics object for queue length in chain.
    /// </summary>
    public class QueueLengthStatsChain : ComputationFunction {

	/// <summary>
	/// Shared by all instances so every registered timer node gets a distinct name suffix; the
	/// post-increment means the first one ends in "-0".
	/// </summary>
	private static long counter;

	private Expression argument;

	/// <summary>
	/// Create an instance of the computation.
	/// </summary>
	public QueueLengthStatsChain(Expression p) {
	    this.argument = p;
	}

	/// <summary>
	/// Return a simulation value within the specified computation unit.
	/// </summary>
	public override Expression Derivative(DataUnit m) {
	    // Callers must route transact spaces elsewhere; only non-transact spaces or nested
	    // transact sub-spaces may reach this method.
	    Trace.Assert(!m.GetContext().IsTransactSpace() || m.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
	    // Without statistics the value is a choice between an empty statistics object and a
	    // constant zero.
	    return new ChoiceExpression(new App.Evaluation.EmptyValueTerm(), new ConstantReturn(0)).Derivative(m);
	}

	/// <summary>
	/// Return a simulation variable within the specified computation unit.
	/// </summary>
	public override Expression Gradient(DataUnit m) {

	    Trace.Assert(!m.GetContext().IsTransactSpace() || m.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");

	    // register and return the computed variable
	    var space = m.GetContext();
	    // The counter makes the node name unique, e.g. the third call yields
	    // "(link-chain-queue-length-stats-2)".
	    var iexpr = new TimerNode(space, "(link-chain-queue-length-stats-" + (counter++) + ")")
		.Value()
		.Lookup("(value)");
	    // The node is added to the unit's inputs before its category and value are set.
	    m.GetInputs().Add(iexpr);
	    iexpr.SetCategory(Status.Value4);
	    // The argument is wrapped rather than transformed here, so it is evaluated by the
	    // registered node.
	    iexpr.SetValue(new MetaLinkWrapper(argument));
	    return new MapReference(iexpr);
	}

	/// <summary>
	/// Return the string representation of the object.
	/// </summary>
	public override string ToString() {
	    return "LinkChain.queueLengthStats(" + argument + ")";
	}

    }

}
