/*
 * Derivative is the identity block. Gradient creates a transact scope named "(transact-barrier-N)"
 * directly in the unit's context, adds its "(value)" child to the unit's inputs, assigns it a
 * barrier computation over the target and returns a MapReference to that child.
 */
using CodeDomAdapters;
using ModelGraph;

namespace ModelExpressions
{
	/// <summary>
	/// The transact barrier before the specified block: <c>transactBarrier</c>.
	/// </summary>
	public class TransactBarrier : App.Expressions.ComputationFunction
	{
		/// <summary>
		/// Starts at 1 and is shared by all instances, so the first scope is
		/// "(transact-barrier-1)".
		/// </summary>
		private static long counter = 1L;
		private readonly Expression target;

		public TransactBarrier(Expression target)
		{
			this.target = target;
		}

		public override Expression Derivative(DataUnit unit)
		{
			return new App.Facility.IdentityBlock().Derivative(unit);
		}

		public override Expression Gradient(DataUnit unit)
		{
			string name = "(transact-barrier-" + (counter++).ToString() + ")";
			DataUnit value = new App.Expressions.TransactScope(unit.GetContext(), name).Value().Lookup("(value)");
			unit.GetInputs().Add(value);
			value.SetValue(new ComputeNodes.TransactBarrier(this.target));
			return new global::Expressions.MapReference(value);
		}

		public override string ToString()
		{
			return "transactBarrier(" + this.target + ")";
		}
	}
}
