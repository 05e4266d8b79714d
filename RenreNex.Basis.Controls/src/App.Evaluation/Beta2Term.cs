/*
 * Builds the Block.assign term from a reference and a value expression. Derivative hands off to an
 * identity block. Gradient creates a numbered transact scope, adds its "(value)" unit to the
 * caller's inputs, fills it with an assign block and returns a reference to it.
 */
using CodeDomAdapters;
using ModelGraph;

namespace App.Evaluation
{
	/// <summary>
	/// The block that assigns a reference: <c>Block.assign</c>.
	/// </summary>
	public class Beta2Term : App.Expressions.ComputationFunction
	{
		private static long counter = 1L;
		private readonly Expression reference;
		private readonly Expression value;

		public Beta2Term(Expression reference, Expression value)
		{
			this.reference = reference;
			this.value = value;
		}

		public override Expression Derivative(DataUnit unit)
		{
			return new App.Facility.IdentityBlock().Derivative(unit);
		}

		public override Expression Gradient(DataUnit unit)
		{
			// The counter is static, so all instances share it: successive calls produce names
			// ending -1, -2 and so on.
			string name = "(assign-reference-block-" + (counter++).ToString() + ")";
			DataUnit value = new App.Expressions.TransactScope(unit.GetContext(), name).Value().Lookup("(value)");
			unit.GetInputs().Add(value);
			value.SetValue(new App.Translation.AssignBlock(this.reference, this.value));
			return new global::Expressions.MapReference(value);
		}

		public override string ToString()
		{
			return "Block.assign (" + this.reference + ", " + this.value + ")";
		}
	}
}
