/*
 * Wraps a code generator in a newly created process unit and returns a MapReference to that unit's
 * value, after adding the value unit to the caller's inputs. Derivative, Gradient, Apply and
 * ApplyChecked all route to the same Create step, so each call builds a new unit.
 */
using System;

using ModelGraph;
using CodeDomAdapters;
using Expressions;
using App.Expressions;

namespace App.Streams
{
	public class ParameterComputation : ComputationFunction
	{
		public ParameterComputation(CodeGenerator value)
		{
			this.value = value;
		}

		static long counter = 1L;

		CodeGenerator value;

		public override Expression Derivative(DataUnit unit)
		{
			return Create(unit, this.value);
		}

		public static Expression Apply(DataUnit unit, CodeGenerator value)
		{
			return Create(unit, value);
		}

		public override Expression Gradient(DataUnit unit)
		{
			return Create(unit, this.value);
		}

		public static Expression ApplyChecked(DataUnit unit, CodeGenerator value)
		{
			return Create(unit, value);
		}

		static Expression Create(DataUnit unit, CodeGenerator value)
		{
			ChangeArgs context = unit.GetContext();
			// The static counter is shared by all instances, so successive calls name their units
			// (param-1), then (param-2), and so on, each name distinct.
			long id = counter++;

			DataUnit valueUnit = new ProcessBuilder(context, "(param-" + id.ToString() + ")").Value().Lookup("(value)");
			DataUnit initUnit = valueUnit.GetInitUnit();

			unit.GetInputs().Add(valueUnit);
			initUnit.SetCategory(Status.Value2);
			valueUnit.SetValue(value);

			return new MapReference(valueUnit);
		}

		public override String ToString()
		{
			return "param (" + this.value?.ToString() + ")";
		}
	}
}
