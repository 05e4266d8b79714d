/*
 * Turns the await block into model units. Derivative gives what an identity block gives, so the
 * awaited computation and label show up only in the Gradient form. Gradient creates a numbered
 * holder, links its "(value)" unit as an input of the caller's unit, and sets an await block on
 * it.
 */
using CodeDomAdapters;
using ModelGraph;

namespace App.Evaluation
{
	/// <summary>
	/// The block that waits for the specified computation: <c>Block.await</c>.
	/// </summary>
	public class LabelTerm : App.Expressions.ComputationFunction
	{
		private static long counter = 1L;
		private readonly Expression computation;
		private readonly string label;

		public LabelTerm(Expression computation, string label)
		{
			this.computation = computation;
			this.label = label;
		}

		public override Expression Derivative(DataUnit unit)
		{
			return new App.Facility.IdentityBlock().Derivative(unit);
		}

		public override Expression Gradient(DataUnit unit)
		{
			string name = "(await-block-" + (counter++).ToString() + ")";
			// Unlike the value functions, the holder here is a transact scope rather than a timer
			// node, and no category is set on the unit.
			DataUnit value = new App.Expressions.TransactScope(unit.GetContext(), name).Value().Lookup("(value)");
			unit.GetInputs().Add(value);
			value.SetValue(new App.Translation.AwaitBlock(this.computation, this.label));
			return new global::Expressions.MapReference(value);
		}

		public override string ToString()
		{
			return "Block.await (" + this.computation + ", " + this.label + ")";
		}
	}
}
