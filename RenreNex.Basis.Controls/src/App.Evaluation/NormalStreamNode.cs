/*
 * Turns the normal-delay arrival stream into model units. Derivative and Gradient both call
 * Create. Create numbers a new timer node from the static counter, adds its "(value)" unit to the
 * caller's inputs, and sets a computation that pairs that unit's init unit with a normal stream of
 * the given mean and deviation.
 */
using App.Blocks;
using CodeDomAdapters;
using ModelGraph;

namespace App.Evaluation
{
	/// <summary>
	/// A stream of arrivals with normally distributed delays: <c>Stream.normal</c>.
	/// </summary>
	public class NormalStreamNode : App.Expressions.ComputationFunction
	{
		private static long counter = 1L;
		private readonly Expression mean;
		private readonly Expression deviation;

		public NormalStreamNode(Expression mean, Expression deviation)
		{
			this.mean = mean;
			this.deviation = deviation;
		}

		public override Expression Derivative(DataUnit unit)
		{
			// Both forms create a new node on every call, so each call advances the counter by
			// one.
			return this.Create(unit);
		}

		public override Expression Gradient(DataUnit unit)
		{
			return this.Create(unit);
		}

		private Expression Create(DataUnit unit)
		{
			string name = "(create-normal-stream-" + (counter++).ToString() + ")";
			DataUnit value = new Models.TimerNode(unit.GetContext(), name).Value().Lookup("(value)");
			unit.GetInputs().Add(value);
			value.SetValue(new ReferenceComputation(value.GetInitUnit(), new NormalStream(this.mean, this.deviation)));
			return new global::Expressions.MapReference(value);
		}

		public override string ToString()
		{
			return "Stream.normal(" + this.mean + ", " + this.deviation + ")";
		}
	}
}
