/*
 * Turns the triangular-delay arrival stream into model units. Derivative and Gradient both call
 * Create. Create numbers a new timer node with the static counter, adds its "(value)" unit to the
 * caller's inputs, and wraps a triangular stream of minimum, median and maximum together with that
 * unit's init unit.
 */
using App.Blocks;
using CodeDomAdapters;
using ModelGraph;

namespace App.Evaluation
{
	/// <summary>
	/// A stream of arrivals with delays of the triangular distribution: <c>Stream.triangular</c>.
	/// </summary>
	public class TriangularStream : App.Expressions.ComputationFunction
	{
		private static long counter = 1L;
		private readonly Expression minimum;
		private readonly Expression median;
		private readonly Expression maximum;

		public TriangularStream(Expression minimum, Expression median, Expression maximum)
		{
			this.minimum = minimum;
			this.median = median;
			this.maximum = maximum;
		}

		public override Expression Derivative(DataUnit unit)
		{
			return this.Create(unit);
		}

		public override Expression Gradient(DataUnit unit)
		{
			return this.Create(unit);
		}

		private Expression Create(DataUnit unit)
		{
			string name = "(create-triangular-stream-" + (counter++).ToString() + ")";
			DataUnit value = new Models.TimerNode(unit.GetContext(), name).Value().Lookup("(value)");
			unit.GetInputs().Add(value);
			// The namespace qualifier is needed because, inside this class, the bare name
			// TriangularStream would mean the enclosing class itself rather than the stream block.
			value.SetValue(new ReferenceComputation(value.GetInitUnit(), new ComputeNodes.TriangularStream(this.minimum, this.median, this.maximum)));
			return new global::Expressions.MapReference(value);
		}

		public override string ToString()
		{
			return "Stream.triangular(" + this.minimum + ", " + this.median + ", " + this.maximum + ")";
		}
	}
}
