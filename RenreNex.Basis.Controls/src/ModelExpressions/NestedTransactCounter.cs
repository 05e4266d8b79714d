using System.Diagnostics;
using App.Expressions;
using App.FunctionTerms;
using CodeDomAdapters;
using ComputeNodes;
using ModelGraph;
using Expressions;
using Models;
namespace ModelExpressions;
/// <summary>
/// Represents the total count of all transacts that have entered the specified TransactCounter.
/// </summary>
public class NestedTransactCounter : ComputationFunction
{
private static long nextId;

private readonly Expression counter;

/// <summary>
/// Initializes a new instance of the TransactCounter.totalCount() expression.
/// <param name="x">The specified TransactCounter entity</param>
/// </summary>
public NestedTransactCounter(Expression x) {
this.counter = x;
}

public override Expression Derivative(DataUnit unit) {
    // This passes for any unit whose context is not pinned, or is pinned but has a pinned
    // ancestor.
    Trace.Assert(!unit.GetContext().IsTransactSpace() || unit.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
    return new ConstantReturn(0).Derivative(unit);
}

public override Expression Gradient(DataUnit unit) {
    Trace.Assert(!unit.GetContext().IsTransactSpace() || unit.GetContext().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
    ChangeArgs space = unit.GetContext();
    // Each call takes the next number, so the nodes are named "(transact-counter-total-count-0)",
    // then "-1", and so on in call order.
    long id = nextId;
    nextId = id + 1L;
    DataUnit unit1 = new TimerNode(space, $"(transact-counter-total-count-{id})").Value().Lookup("(value)");
    unit.GetInputs().AddUnit(unit1);
    unit1.SetCategory(Status.Value4);
    unit1.SetValue(new TransactCounterTotal(counter));
    // Callers get a reference to the new unit, whose value holds the TransactCounterTotal term.
    return new MapReference(unit1);
}

/// <summary>
/// Returns a string that represents the current object.
/// <returns>A string that represents the current object.</returns>
/// </summary>
public override string ToString() {
return $"TransactCounter.totalCount({counter})";
}
}
