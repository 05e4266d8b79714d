/*
 * Represents a module definition that appears where a value is expected. Derivative and Gradient
 * return this same object unchanged. Simplify and Normalize wrap a module-definition term for the
 * procedure in a Marker. Describe and both code-creating methods throw InvalidOperationException.
 */
using System;
using System.CodeDom;
using CodeDomAdapters;
using Core;
using ModelGraph;
using Model;

namespace App.Evaluation
{
	/// <summary>
	/// The definition of a module, as a value: its type names the module, and module instances
	/// are built from it.
	/// </summary>
	public class ProcedureComputation : App.Expressions.SamplingTermBase
	{
		private readonly Procedure procedure;

		public ProcedureComputation(Procedure procedure)
		{
			this.procedure = procedure;
		}

		public override Expression Derivative(DataUnit unit) => this;

		public override Expression Gradient(DataUnit unit) => this;

		public override Marker Simplify() => new Marker(new ModuleDefinitionTerm(this.procedure));

		public override Marker Normalize() => new Marker(new ModuleDefinitionTerm(this.procedure));

		public override string Describe(string prefix)
		{
			// The message is built from ToString, so it reads "The module module X is not a
			// value." for a procedure printed as X.
			throw new InvalidOperationException("The module " + this + " is not a value.");
		}

		public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
		{
			throw new InvalidOperationException("The module " + this + " is not a value.");
		}

		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args)
		{
			throw new InvalidOperationException("The module " + this + " is not a value.");
		}

		public override string ToString()
		{
			return "module " + this.procedure;
		}
	}
}
