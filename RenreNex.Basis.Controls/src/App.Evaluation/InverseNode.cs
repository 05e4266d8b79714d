/*
 * Turns the facility-count function into model units. Derivative gives what a constant 0 term
 * gives. Gradient creates a fresh, uniquely numbered timer node in the unit's context, registers
 * its "(value)" unit as an input of the caller's unit, fills it with the count expression, and
 * returns a reference to it.
 */
using CodeDomAdapters;
using ModelGraph;

namespace App.Evaluation
{
	/// <summary>
	/// The count of available units of a facility: <c>Facility.count</c>.
	/// </summary>
	public class InverseNode : App.Expressions.ComputationFunction
	{
		private static long counter = 1L;
		private readonly Expression facility;

		public InverseNode(Expression facility)
		{
			this.facility = facility;
		}

		public override Expression Derivative(DataUnit unit)
		{
			return new App.FunctionTerms.ConstantReturn(0).Derivative(unit);
		}

		public override Expression Gradient(DataUnit unit)
		{
			string name = "(facility-count-" + (counter++).ToString() + ")";
			DataUnit value = new Models.TimerNode(unit.GetContext(), name).Value().Lookup("(value)");
			unit.GetInputs().Add(value);
			value.SetCategory(Status.Value4);
			value.SetValue(new App.Translation.CountExpression(this.facility));
			return new global::Expressions.MapReference(value);
		}

		public override string ToString()
		{
			return "Facility.count(" + this.facility + ")";
		}
	}
}
