using System;
using CodeDomAdapters;
using ModelGraph;

namespace App.Functions
{
  /// <summary>
  /// Random draw between a lower and an upper bound, with an optional context expression handed to
  /// the base node.
  /// </summary>
  public class RandomComputation : App.Facility.ContextualNode
  {
    private global::CodeDomAdapters.Expression Upper;
    private global::CodeDomAdapters.Expression Lower;
    /// <summary>
    /// Initializes a new instance of the RandomComputation class with the specified lower and upper bounds.
    /// </summary>
    /// <param name="lower">The lower bound.</param>
    /// <param name="upper">The upper bound.</param>
    public RandomComputation(Expression lower, Expression upper)
    {
      this.Lower = lower;
      this.Upper = upper;
    }

    /// <summary>
    /// Initializes a new instance of the RandomComputation class with the specified bounds and context.
    /// </summary>
    /// <param name="lower">The lower bound.</param>
    /// <param name="upper">The upper bound.</param>
    /// <param name="context">The context expression passed to the base node.</param>
    public RandomComputation(Expression lower, Expression upper, Expression context) : base(context)
    {
      this.Lower = lower;
      this.Upper = upper;
    }

    /// <summary>
    /// Reinterprets all expressions in the specified evaluation context by the given rule.
    /// </summary>
    /// <param name="unit">The evaluation context that supports transact or dynamic-discrete-aggregate spaces.</param>
    /// <returns>A new expression, or an error message when used inside block computations.</returns>
    public override Expression Derivative(DataUnit unit)
    {
      // Transact space is handled by delegating to RandomFunction; this node is only rewritten
      // here, never compiled there.
      if (unit.GetContext().IsTransactSpace())
      {
        return new RandomFunction(this.Lower, this.Upper).Derivative(unit);
      }
      // Inside block computations the draw is rejected with an error expression rather than an
      // exception, so processing of the model continues.
      if (unit.GetContext().HasLockedAncestor())
      {
        return new App.Evaluation.ErrorMessage("The random function can be used only on the top level of block computations");
      }
      return base.Derivative(unit);
    }

    /// <summary>
    /// Transforms the evaluation context during processing of parent expressions before the child expression processing.
    /// </summary>
    /// <param name="unit">The evaluation context that supports transact or dynamic-discrete-aggregate spaces.</param>
    /// <returns>A new expression, or an error message when used inside block computations.</returns>
    public override Expression Gradient(DataUnit unit)
    {
      // Same three-way split as Derivative; the two must stay in step or one pass would accept
      // what the other rejects.
      if (unit.GetContext().IsTransactSpace())
      {
        return new RandomFunction(this.Lower, this.Upper).Gradient(unit);
      }
      if (unit.GetContext().HasLockedAncestor())
      {
        return new App.Evaluation.ErrorMessage("The random function can be used only on the top level of block computations");
      }
      return base.Gradient(unit);
    }

    /// <summary>
    /// Specifies the compilation result.
    /// </summary>
    /// <returns>A new random source bounded by the lower and upper bounds.</returns>
    protected override CodeGenerator CreateOptionalInstance()
    {
      // Context is null when the two-argument constructor was used; the generated source then
      // takes no context argument.
      if (Argument == null)
      {
        return new global::Random.RandomWithInit(this.Lower, this.Upper);
      }
      else
      {
        return new global::Random.RandomWithInit(this.Lower, this.Upper, Argument);
      }
    }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>A string that represents the current object.</returns>
    public override string ToString()
    {
      // The text mirrors the constructor used, so a context appears as a third argument only when
      // one was given.
      if (Argument == null)
      {
        return "random (" + this.Lower + ", " + this.Upper + ")";
      }
      else
      {
        return "random (" + this.Lower + ", " + this.Upper + ", " + Argument + ")";
      }
    }
  }
}
