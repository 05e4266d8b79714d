/*
 * Translates Facility.totalWaitTime of a facility. Derivative gives the result of the double
 * constant 0.0. Gradient creates a uniquely numbered timer node, adds its value unit to the
 * caller's inputs, marks the unit Status.Value4, sets a total-wait-time block on it and returns a
 * reference to it.
 */
using CodeDomAdapters;
using ModelGraph;

namespace App.Evaluation
{
	/// <summary>
	/// The total time that transacts have waited for a facility: <c>Facility.totalWaitTime</c>.
	/// </summary>
	public class Gamma2Node : App.Expressions.ComputationFunction
	{
		private static long counter = 1L;
		private readonly Expression facility;

		public Gamma2Node(Expression facility)
		{
			this.facility = facility;
		}

		public override Expression Derivative(DataUnit unit)
		{
			return new ComputeNodes.DoubleValueTerm(0.0).Derivative(unit);
		}

		public override Expression Gradient(DataUnit unit)
		{
			string name = "(facility-total-wait-time-" + (counter++).ToString() + ")";
			DataUnit value = new Models.TimerNode(unit.GetContext(), name).Value().Lookup("(value)");
			unit.GetInputs().Add(value);
			value.SetCategory(Status.Value4);
			value.SetValue(new App.Blocks.FacilityTotalWaitTime(this.facility));
			return new global::Expressions.MapReference(value);
		}

		public override string ToString()
		{
			return "Facility.totalWaitTime(" + this.facility + ")";
		}
	}
}
