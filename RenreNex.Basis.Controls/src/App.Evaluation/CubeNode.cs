/*
 * Translates Facility.isInterrupted of a facility. Derivative gives the result of a false Boolean
 * constant. Gradient creates a uniquely numbered timer node, adds its value unit to the caller's
 * inputs, marks the unit Status.Value4, sets an interrupted expression on it and returns a
 * reference to it.
 */
using CodeDomAdapters;
using ModelGraph;

namespace App.Evaluation
{
	/// <summary>
	/// Whether the current holding of a facility was interrupted: <c>Facility.isInterrupted</c>.
	/// </summary>
	public class CubeNode : App.Expressions.ComputationFunction
	{
		private static long counter = 1L;
		private readonly Expression facility;

		public CubeNode(Expression facility)
		{
			this.facility = facility;
		}

		public override Expression Derivative(DataUnit unit)
		{
			return new ComputeNodes.BooleanConstantTerm(false).Derivative(unit);
		}

		public override Expression Gradient(DataUnit unit)
		{
			string name = "(facility-interrupted-" + (counter++).ToString() + ")";
			DataUnit value = new Models.TimerNode(unit.GetContext(), name).Value().Lookup("(value)");
			unit.GetInputs().Add(value);
			value.SetCategory(Status.Value4);
			value.SetValue(new App.Blocks.InterruptedExpression(this.facility));
			return new global::Expressions.MapReference(value);
		}

		public override string ToString()
		{
			return "Facility.isInterrupted(" + this.facility + ")";
		}
	}
}
