/*
 * Represents Stream.empty as a term that is its own Derivative and Gradient. Type markers and code
 * generators are delegated to a new EmptyStream on each call, and the description simply returns
 * EmptyStream from TranslationOptionModule.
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
	/// The stream that never yields an arrival: <c>Stream.empty</c>.
	/// </summary>
	public class EmptyStreamExpression : SamplingTermBase
	{
		public EmptyStreamExpression()
		{
		}

		public override Expression Derivative(DataUnit unit) => this;

		public override Expression Gradient(DataUnit unit) => this;

		public override string Describe(string prefix) => "simulation.Return(TranslationOptionModule.EmptyStream())";

		/// <summary>
		/// Each call builds a new EmptyStream, so no translation object is shared between calls or
		/// instances.
		/// </summary>
		public override Marker Simplify() => new App.Translation.EmptyStream().ToDescriptor();

		public override Marker Normalize() => new App.Translation.EmptyStream().ToReference();

		public override ICodeGenerator CreateExpression(SimulationCodeTypes types) => new App.Translation.EmptyStream().CreateExpression(types);

		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args) => new App.Translation.EmptyStream().CreateIndexedExpression(types, args);

		public override string ToString() => "Stream.empty";
	}
}
