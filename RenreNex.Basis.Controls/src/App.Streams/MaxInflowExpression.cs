/*
 * Takes the maximum inflow of a source expression. Derivative and Gradient transform the source
 * and wrap it again. Simplify and Normalize accept a source only when its options are a Conveyer.
 * Code generation hands the work to the source's flow generator.
 */
using System;
using System.CodeDom;

using Core;
using ModelGraph;
using CodeDomAdapters;
using CacheMetricExpressions;
using App.CodeGeneration;
using App.Expressions;

namespace App.Streams
{
	/// <summary>
	/// The maximum inflow of a conveyor, read from its maximum inflow unit as Outflow and Overflow
	/// read theirs.
	/// </summary>
	public class MaxInflowExpression : SamplingTermBase
	{
		private readonly Expression source;
		private readonly DataUnit target;

		public MaxInflowExpression(Expression t, DataUnit d)
		{
			this.source = t;
			this.target = d;
		}

		/// <summary>
		/// Adds the target's init unit to the unit's inputs and keeps that init unit as the new
		/// target, where Gradient keeps the target itself.
		/// </summary>
		public override Expression Derivative(DataUnit unit)
		{
			unit.GetInputs().Add(this.target.GetInitUnit());
			return new MaxInflowExpression(this.source.Derivative(unit), this.target.GetInitUnit());
		}

		public override Expression Gradient(DataUnit unit)
		{
			unit.GetInputs().Add(this.target);
			return new MaxInflowExpression(this.source.Gradient(unit), this.target);
		}

		/// <summary>
		/// A wrong source comes back as the CounterDefaults.Invalid marker here, while Normalize
		/// throws InvalidTermException for the same case.
		/// </summary>
		public override Marker Simplify()
		{
			return new Marker(this.source.Simplify().Options() is Conveyer ? TypeMask.OptionalNested : CounterDefaults.Invalid);
		}

		public override Marker Normalize()
		{
			if (!(this.source.Normalize().Options() is Conveyer))
			{
				throw new InvalidTermException(this.source);
			}
			return new Marker(TypeMask.OptionalNested);
		}

		public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
		{
			// The cast throws InvalidCastException when the source's generator is not an
			// IFlowGenerator; the indexed form below does the same.
			return ((IFlowGenerator)this.source.CreateExpression(types)).CreateMaxInflow(types);
		}

		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] codes)
		{
			return ((IFlowGenerator)this.source.CreateIndexedExpression(types, codes)).CreateMaxInflow(types);
		}

		public override string Describe(string map)
		{
			// Doubled braces are literal braces in string.Format, so the output holds a real
			// function body around the described source.
			return string.Format("simulation.Bind({0}, function(c) {{ return simulation.Return(TranslationOptionModule.MaxInflow(c)); }})", this.source.Describe(map));
		}

		public override String ToString()
		{
			return "maxinflow (" + this.source?.ToString() + ")";
		}
	}
}
