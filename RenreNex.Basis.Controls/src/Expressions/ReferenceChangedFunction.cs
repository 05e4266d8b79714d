using System.CodeDom;
using CodeDomAdapters;
using ModelGraph;
using CacheMetricExpressions;
using CacheHoldingMetrics;
using Model;
using Random;

namespace Expressions
{
	/// <summary>
	/// A <code>Ref.changed</code> type of reference builder.
	/// </summary>
	public class ReferenceChangedFunction : App.Expressions.ComputationFunction
	{
		private global::CodeDomAdapters.Expression Argument;
		/// <summary>
		/// Constructs a new function with the specified computation as an argument.
		/// </summary>
		public ReferenceChangedFunction(Expression argument)
		{
			this.Argument = argument;
		}

		/// <summary>
		/// Reinterprets all expressions in the specified evaluation context by the given rule.
		/// </summary>
		/// <param name="unit">The evaluation context that supports transact or dynamic-discrete-aggregate spaces.</param>
		/// <returns>A new expression, or an error message when nested within block computation.</returns>
		public override Expression Derivative(DataUnit unit)
		{
			// Dispatch by space: transact uses ReferenceChanged, block space is rejected, and any
			// other space becomes a ReferenceChangedEvent.
			if (unit.GetContext().IsTransactSpace())
			{
				return new ReferenceChanged(this.Argument).Derivative(unit);
			}
			else if (unit.GetContext().HasLockedAncestor())
			{
				// An error expression rather than an exception, so the rest of the model can still
				// be processed and reported.
				return new App.Evaluation.ErrorMessage("The Ref.changed function cannot be nested within block computation");
			}
			else
			{
				return new RefChangedComputation(this.Argument).Derivative(unit);
			}
		}

		/// <summary>
		/// Transforms the evaluation context during processing of parent expressions before the child expression processing.
		/// </summary>
		/// <param name="unit">The evaluation context that supports transact or dynamic-discrete-aggregate spaces.</param>
		/// <returns>A new expression, or an error message when nested within block computation.</returns>
		public override Expression Gradient(DataUnit unit)
		{
			// Must match the dispatch in Derivative so both passes give the same kind of node for
			// each space.
			if (unit.GetContext().IsTransactSpace())
			{
				return new ReferenceChanged(this.Argument).Gradient(unit);
			}
			else if (unit.GetContext().HasLockedAncestor())
			{
				return new App.Evaluation.ErrorMessage("The Ref.changed function cannot be nested within block computation");
			}
			else
			{
				return new RefChangedComputation(this.Argument).Gradient(unit);
			}
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString()
		{
			return "Ref.changed(" + this.Argument + ")";
		}
	}
}
