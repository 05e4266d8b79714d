/*
 * Represents Signal.empty as a term that is its own Derivative and Gradient. Its type markers and
 * code generators all come from a freshly built EmptySignal. Its description returns EmptySignal
 * from TranslationOptionModule without binding anything.
 */
using System;
using System.CodeDom;
using App.Expressions;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using Model;

namespace App.Evaluation
{
	/// <summary>
	/// The signal that never triggers: <c>Signal.empty</c>.
	/// </summary>
	public class EmptyBlockTerm : SamplingTermBase
	{
		public EmptyBlockTerm()
		{
		}

		/// <summary>
		/// Returning this means transforming the term adds no units and keeps the same instance.
		/// </summary>
		public override Expression Derivative(DataUnit unit) => this;

		public override Expression Gradient(DataUnit unit) => this;

		public override string Describe(string prefix) => "simulation.Return(TranslationOptionModule.EmptySignal())";

		public override Marker Simplify() => new App.Translation.EmptySignal().ToDescriptor();

		public override Marker Normalize() => new App.Translation.EmptySignal().ToReference();

		public override ICodeGenerator CreateExpression(SimulationCodeTypes types) => new App.Translation.EmptySignal().CreateExpression(types);

		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args) => new App.Translation.EmptySignal().CreateIndexedExpression(types, args);

		public override string ToString() => "Signal.empty";
	}
}
