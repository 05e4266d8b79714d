/*
 * Represents IntTimingStats.empty as a term that Derivative and Gradient leave unchanged. Both
 * type checks return the lazy nested marker. Either code generator, indexed or not, yields a
 * binding that points at the EmptyInt32s property of TimingStatsModule.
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
	/// The empty timing statistics of integer values: <c>IntTimingStats.empty</c>.
	/// </summary>
	public class EmptyValueTerm : SamplingTermBase
	{
		public EmptyValueTerm()
		{
		}

		public override Expression Derivative(DataUnit unit) => this;

		public override Expression Gradient(DataUnit unit) => this;

		public override string Describe(string prefix) => "simulation.Return(TranslationOptionModule.FromIntTimingStats(TimingStatsModule.EmptyInt32s))";

		public override Marker Simplify() => new Marker(TypeMask.LazyNested);

		public override Marker Normalize() => new Marker(TypeMask.LazyNested);

		public override ICodeGenerator CreateExpression(SimulationCodeTypes types) => new EmptyValueTermBinding();

		/// <summary>
		/// The index arguments are dropped, so indexed and plain use render the same property
		/// reference.
		/// </summary>
		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args) => new EmptyValueTermBinding();

		public override string ToString() => "IntTimingStats.empty";

		protected class EmptyValueTermBinding : IRangeNode, ICodeGenerator
		{
			/// <summary>
			/// The expression targets a type reference, so generated code reads the static
			/// property.
			/// </summary>
			public virtual CodeExpression GetPointerExpression(SimulationCodeTypes types)
				=> new CodePropertyReferenceExpression(new CodeTypeReferenceExpression(typeof(global::Simulation.Qualeto.TimingStatsModule)), "EmptyInt32s");
		}
	}
}
