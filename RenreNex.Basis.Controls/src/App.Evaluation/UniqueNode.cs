/*
 * Turns the gather block into model units. Derivative gives what an identity block gives. Gradient
 * creates a transact scope named from the static counter, makes its "(value)" unit an input of the
 * caller's unit, sets a gather block for the given block, and returns a reference to that unit.
 */
using CodeDomAdapters;
using ModelGraph;

namespace App.Evaluation
{
	/// <summary>
	/// The block that gathers the transacts of the specified block: <c>Block.gather</c>.
	/// </summary>
	public class UniqueNode : App.Expressions.ComputationFunction
	{
		private static long counter = 1L;
		private readonly Expression block;

		public UniqueNode(Expression block)
		{
			this.block = block;
		}

		public override Expression Derivative(DataUnit unit)
		{
			return new App.Facility.IdentityBlock().Derivative(unit);
		}

		public override Expression Gradient(DataUnit unit)
		{
			string name = "(gather-block-" + (counter++).ToString() + ")";
			DataUnit value = new App.Expressions.TransactScope(unit.GetContext(), name).Value().Lookup("(value)");
			unit.GetInputs().Add(value);
			value.SetValue(new App.Blocks.BlockGather(this.block));
			return new global::Expressions.MapReference(value);
		}

		public override string ToString()
		{
			return "Block.gather (" + this.block + ")";
		}
	}
}
