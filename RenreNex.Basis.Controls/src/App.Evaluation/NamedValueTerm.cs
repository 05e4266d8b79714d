/*
 * Turns the attribute-assignment block into model units. Derivative gives what an identity block
 * gives. Gradient creates a uniquely named transact scope, makes its "(value)" unit an input of
 * the caller's unit, and sets an assignment node built from the attribute name and value
 * expression.
 */
using CodeDomAdapters;
using ModelGraph;

namespace App.Evaluation
{
	/// <summary>
	/// The block that assigns an attribute of the transact: <c>Block.assign</c>.
	/// </summary>
	public class NamedValueTerm : App.Expressions.ComputationFunction
	{
		private static long counter = 1L;
		private readonly string attribute;
		private readonly Expression value;

		public NamedValueTerm(string attribute, Expression value)
		{
			this.attribute = attribute;
			this.value = value;
		}

		public override Expression Derivative(DataUnit unit)
		{
			return new App.Facility.IdentityBlock().Derivative(unit);
		}

		public override Expression Gradient(DataUnit unit)
		{
			string name = "(assign-block-" + (counter++).ToString() + ")";
			DataUnit value = new App.Expressions.TransactScope(unit.GetContext(), name).Value().Lookup("(value)");
			unit.GetInputs().Add(value);
			// The attribute string and the value expression are passed through unchanged, in
			// constructor order.
			value.SetValue(new App.Translation.AssignmentNode(this.attribute, this.value));
			return new global::Expressions.MapReference(value);
		}

		public override string ToString()
		{
			return "Block.assign (" + this.attribute + ", " + this.value + ")";
		}
	}
}
