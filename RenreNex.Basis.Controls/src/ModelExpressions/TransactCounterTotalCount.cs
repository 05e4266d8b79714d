/*
 * Models a total-count term over a counter expression that may only be evaluated in a transact
 * space, as the asserts in Derivative and Gradient require. Derivative is always zero, and
 * Gradient rebuilds the same term over the counter's gradient. Simplify and Normalize return a
 * SizedNested marker when the reduced counter is generic. Code generation goes through
 * TotalCountBinding, which wraps the counter's own generated expression in a total-count call.
 */
using System.Diagnostics;
using System.CodeDom;
using App.Expressions;
using App.FunctionTerms;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using Model;
namespace ModelExpressions;
/// <summary>
/// Represents the total count of all transacts that have entered the specified TransactCounter.
/// </summary>
public class TransactCounterTotalCount : SamplingTermBase
{
private readonly Expression counter;

/// <summary>
/// Initializes a new instance of the TransactCounter.totalCount() expression.
/// <param name="x">The specified TransactCounter entity</param>
/// </summary>
public TransactCounterTotalCount(Expression x) {
this.counter = x;
}

public override Expression Derivative(DataUnit unit) {
    // Trace.Assert reports a failed check but does not stop execution.
    Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
    // The total count is treated as a constant here, so its derivative is that of the constant 0.
    return new ConstantReturn(0).Derivative(unit);
}

public override Expression Gradient(DataUnit unit) {
    Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
    // Only the counter is differentiated, so the result keeps the totalCount shape.
    return new TransactCounterTotalCount(counter.Gradient(unit));
}

public override Marker Simplify() {
    if (TypeMask.IsGeneric(counter.Simplify().Options())) {
        return new Marker(TypeMask.SizedNested);
    }
    // A non-generic counter falls back to Tertiary here, whereas Normalize throws for the same
    // case.
    return Marker.Tertiary;
}

public override Marker Normalize() {
    if (TypeMask.IsGeneric(counter.Normalize().Options())) {
        return new Marker(TypeMask.SizedNested);
    }
    throw new InvalidTermException(counter, "Expected the TransactCounter entity");
}

public override string Describe(string x) {
    return string.Format("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.TransactCounterTotalCountBlockExpression (r));\n}})", counter.Describe(x));
}

public override ICodeGenerator CreateExpression(SimulationCodeTypes types) {
    return new TotalCountBinding(this, types);
}

public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] arguments) {
    return new TotalCountBinding(this, types, arguments);
}

/// <summary>
/// Returns a string that represents the current object.
/// <returns>A string that represents the current object.</returns>
/// </summary>
public override string ToString() {
return $"TransactCounter.totalCount({counter})";
}

protected class TotalCountBinding : IRoundOperator, ICodeGenerator
{
private readonly CodeExpressionRef binding;

public TotalCountBinding(TransactCounterTotalCount owner, SimulationCodeTypes types) {
    // The cast requires the counter's generator to be a CodeExpressionRef; any other type throws
    // InvalidCastException.
    this.binding = (CodeExpressionRef)(object)owner.counter.CreateExpression(types);
}

public TotalCountBinding(TransactCounterTotalCount owner, SimulationCodeTypes types, CodeExpression[] arguments) {
    this.binding = (CodeExpressionRef)(object)owner.counter.CreateIndexedExpression(types, arguments);
}

public virtual CodeExpression Render5(SimulationCodeTypes types) {
    // Render5 and RenderAlt both reuse the call from RenderNegated, converting it to double or to
    // boolean.
    return ConvertHelper.ToDouble(this.RenderNegated(types));
}

public virtual CodeExpression RenderNegated(SimulationCodeTypes types) {
    return TotalCountCallBuilder.BuildTotalCountCall(types, this.binding);
}

public virtual CodeExpression RenderAlt(SimulationCodeTypes types) {
    return ConvertHelper.ToBoolean(this.RenderNegated(types));
}
}
}
