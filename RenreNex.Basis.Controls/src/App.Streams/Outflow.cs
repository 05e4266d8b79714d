/*
 * Defines two terms, Outflow and Overflow, each built from a source expression and a target
 * DataUnit. They differ only in which flow the source's generator is asked to create and in the
 * names they print and script. Derivative adds the target's init unit to the unit's inputs and
 * keeps that init unit as the new target, while Gradient adds and keeps the target itself. Type
 * checks require the source's options to be a Conveyer. Code generation casts the source's
 * generator to IFlowGenerator and delegates to CreateOutflow or CreateOverflow.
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
	public class Outflow : SamplingTermBase
	{
		public Outflow(Expression t, DataUnit d)
		{
			this.source = t;
			this.target = d;
		}

		Expression source;
		DataUnit target;

		public override Expression Derivative(DataUnit unit)
		{
			// The init unit is added to the unit's inputs before the source is transformed, and it
			// becomes the target of the rebuilt term, so later passes work on the init unit
			// instead of the original target.
			unit.GetInputs().Add(this.target.GetInitUnit());
			return new Outflow(this.source.Derivative(unit), this.target.GetInitUnit());
		}

		public override Expression Gradient(DataUnit unit)
		{
			// Gradient keeps the original target, both in the unit's inputs and in the new term.
			unit.GetInputs().Add(this.target);
			return new Outflow(this.source.Gradient(unit), this.target);
		}

		TypeMask CheckType(Conveyer value)
		{
			// A source whose options are not a Conveyer, including null, cannot form an
			// outflow.
			if (value == null)
			{
				return CounterDefaults.Invalid;
			}

			return TypeMask.OptionalNested;
		}

		TypeMask CheckTypeStrict(Conveyer value)
		{
			if (value == null)
			{
				throw new InvalidTermException(this.source);
			}

			return TypeMask.OptionalNested;
		}

		public override Marker Simplify()
		{
			return new Marker(this.CheckType(this.source.Simplify().Options() as Conveyer));
		}

		public override Marker Normalize()
		{
			return new Marker(this.CheckTypeStrict(this.source.Normalize().Options() as Conveyer));
		}

		public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
		{
			// Throws InvalidCastException if the source's generator does not implement
			// IFlowGenerator; the types value is passed on to the flow generator.
			return ((IFlowGenerator)this.source.CreateExpression(types)).CreateOutflow(types);
		}

		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] codes)
		{
			return ((IFlowGenerator)this.source.CreateIndexedExpression(types, codes)).CreateOutflow(types);
		}

		public override string Describe(string map)
		{
			// Binds the source's value to c and applies the Outflow script call to it; the doubled
			// braces are format escapes.
			return string.Format("simulation.Bind({0}, function(c) {{ return simulation.Return(TranslationOptionModule.Outflow(c)); }})", this.source.Describe(map));
		}

		public override String ToString()
		{
			return "outflow (" + this.source?.ToString() + ")";
		}
	}

	public class Overflow : SamplingTermBase
	{
		public Overflow(Expression t, DataUnit d)
		{
			this.source = t;
			this.target = d;
		}

		Expression source;
		DataUnit target;

		public override Expression Derivative(DataUnit unit)
		{
			unit.GetInputs().Add(this.target.GetInitUnit());
			return new Overflow(this.source.Derivative(unit), this.target.GetInitUnit());
		}

		public override Expression Gradient(DataUnit unit)
		{
			unit.GetInputs().Add(this.target);
			return new Overflow(this.source.Gradient(unit), this.target);
		}

		/// <summary>
		/// Same rule as Outflow's check: a source options value that is not a Conveyer, null
		/// included, gives CounterDefaults.Invalid.
		/// </summary>
		TypeMask CheckType(Conveyer value)
		{
			if (value == null)
			{
				return CounterDefaults.Invalid;
			}

			return TypeMask.OptionalNested;
		}

		TypeMask CheckTypeStrict(Conveyer value)
		{
			if (value == null)
			{
				throw new InvalidTermException(this.source);
			}

			return TypeMask.OptionalNested;
		}

		public override Marker Simplify()
		{
			return new Marker(this.CheckType(this.source.Simplify().Options() as Conveyer));
		}

		public override Marker Normalize()
		{
			return new Marker(this.CheckTypeStrict(this.source.Normalize().Options() as Conveyer));
		}

		public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
		{
			return ((IFlowGenerator)this.source.CreateExpression(types)).CreateOverflow(types);
		}

		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] codes)
		{
			return ((IFlowGenerator)this.source.CreateIndexedExpression(types, codes)).CreateOverflow(types);
		}

		public override string Describe(string map)
		{
			return string.Format("simulation.Bind({0}, function(c) {{ return simulation.Return(TranslationOptionModule.Overflow(c)); }})", this.source.Describe(map));
		}

		public override String ToString()
		{
			return "overflow (" + this.source?.ToString() + ")";
		}
	}
}
