/*
 * Turns the binomial-delay arrival stream into model units. Derivative and Gradient share Create,
 * which builds a numbered timer node, adds its "(value)" unit to the caller's inputs, and wraps a
 * binomial stream block together with that unit's init unit.
 */
using App.Blocks;
using CodeDomAdapters;
using ModelGraph;

namespace App.Evaluation
{
	/// <summary>
	/// A stream of arrivals with binomially distributed delays: <c>Stream.binomial</c>.
	/// </summary>
	public class ProjectionTerm : App.Expressions.ComputationFunction
	{
		private static long counter = 1L;
		private readonly Expression probability;
		private readonly Expression trials;

		public ProjectionTerm(Expression probability, Expression trials)
		{
			this.probability = probability;
			this.trials = trials;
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
			string name = "(create-binomial-stream-" + (counter++).ToString() + ")";
			DataUnit value = new Models.TimerNode(unit.GetContext(), name).Value().Lookup("(value)");
			unit.GetInputs().Add(value);
			// The block takes trials first and probability second, which is the reverse of this
			// constructor's order; ToString keeps the constructor's order.
			value.SetValue(new ReferenceComputation(value.GetInitUnit(), new App.Translation.BinomialStreamBlock(this.trials, this.probability)));
			return new global::Expressions.MapReference(value);
		}

		public override string ToString()
		{
			return "Stream.binomial(" + this.probability + ", " + this.trials + ")";
		}
	}
}
