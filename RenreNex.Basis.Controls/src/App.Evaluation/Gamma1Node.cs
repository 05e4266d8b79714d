/*
 * Translates Facility.queueLengthStats of a facility. Derivative falls back to empty integer
 * timing statistics. Gradient creates a uniquely numbered timer node, adds its value unit to the
 * caller's inputs, marks the unit Status.Value4, sets a queue-length statistics block on it and
 * returns a reference to it.
 */
using CodeDomAdapters;
using ModelGraph;

namespace App.Evaluation
{
	/// <summary>
	/// The statistics of the queue length of a facility: <c>Facility.queueLengthStats</c>.
	/// </summary>
	public class Gamma1Node : App.Expressions.ComputationFunction
	{
		private static long counter = 1L;
		private readonly Expression facility;

		public Gamma1Node(Expression facility)
		{
			this.facility = facility;
		}

		public override Expression Derivative(DataUnit unit)
		{
			return new EmptyValueTerm().Derivative(unit);
		}

		public override Expression Gradient(DataUnit unit)
		{
			string name = "(facility-queue-length-stats-" + (counter++).ToString() + ")";
			DataUnit value = new Models.TimerNode(unit.GetContext(), name).Value().Lookup("(value)");
			unit.GetInputs().Add(value);
			value.SetCategory(Status.Value4);
			value.SetValue(new App.Blocks.FacilityQueueLengthStats(this.facility));
			return new global::Expressions.MapReference(value);
		}

		public override string ToString()
		{
			return "Facility.queueLengthStats(" + this.facility + ")";
		}
	}
}
