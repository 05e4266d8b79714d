/*
 * Turns the storage-enter block into model units. Derivative gives what an identity block gives,
 * so the storage and amount affect only the Gradient form. Gradient creates a numbered transact
 * scope, links its "(value)" unit as an input of the caller's unit, sets an enter block with the
 * storage and amount, and returns a reference.
 */
using CodeDomAdapters;
using ModelGraph;

namespace App.Evaluation
{
	/// <summary>
	/// The block that enters a storage with the specified amount: <c>Block.enter</c>.
	/// </summary>
	public class SliceTerm : App.Expressions.ComputationFunction
	{
		private static long counter = 1L;
		private readonly Expression storage;
		private readonly Expression amount;

		public SliceTerm(Expression storage, Expression amount)
		{
			this.storage = storage;
			this.amount = amount;
		}

		public override Expression Derivative(DataUnit unit)
		{
			return new App.Facility.IdentityBlock().Derivative(unit);
		}

		public override Expression Gradient(DataUnit unit)
		{
			string name = "(enter-block-" + (counter++).ToString() + ")";
			DataUnit value = new App.Expressions.TransactScope(unit.GetContext(), name).Value().Lookup("(value)");
			unit.GetInputs().Add(value);
			value.SetValue(new App.Translation.BlockEnter(this.storage, this.amount));
			return new global::Expressions.MapReference(value);
		}

		public override string ToString()
		{
			return "Block.enter (" + this.storage + ", " + this.amount + ")";
		}
	}
}
