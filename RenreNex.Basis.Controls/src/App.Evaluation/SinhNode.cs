/*
 * Turns the facility holding-time statistics into model units. Derivative gives what an empty
 * computation gives. Gradient adds a timer node numbered from the static counter, registers its
 * "(value)" unit as an input of the caller's unit, sets its category, and fills it with a
 * holding-time expression for the facility.
 */
using CodeDomAdapters;
using ModelGraph;

namespace App.Evaluation
{
	/// <summary>
	/// The statistics of the time for which a facility is held: <c>Facility.holdingTime</c>.
	/// </summary>
	public class SinhNode : App.Expressions.ComputationFunction
	{
		private static long counter = 1L;
		private readonly Expression facility;

		public SinhNode(Expression facility)
		{
			this.facility = facility;
		}

		public override Expression Derivative(DataUnit unit)
		{
			return new EmptyComputation().Derivative(unit);
		}

		public override Expression Gradient(DataUnit unit)
		{
			string name = "(facility-holding-time-" + (counter++).ToString() + ")";
			DataUnit value = new Models.TimerNode(unit.GetContext(), name).Value().Lookup("(value)");
			unit.GetInputs().Add(value);
			value.SetCategory(Status.Value4);
			value.SetValue(new App.Translation.HoldingTimeExpression(this.facility));
			return new global::Expressions.MapReference(value);
		}

		public override string ToString()
		{
			return "Facility.holdingTime(" + this.facility + ")";
		}
	}
}
