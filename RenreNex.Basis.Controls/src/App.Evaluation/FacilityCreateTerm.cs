using App.Blocks;
using App.Expressions;
using CodeDomAdapters;
using ModelGraph;
using Expressions;
using Models;

namespace App.Evaluation
{
	/// <summary>
	/// Defines the property <c>Facility.create</c> which is a function
	/// without parameters that returns the facility.
	/// </summary>
	public class FacilityCreateTerm : ComputationFunction
	{
		/// <summary>
		/// Shared across instances; both translation modes draw from it, giving
		/// "(create-facility-1)", "(create-facility-2)" and so on.
		/// </summary>
		private static long counter;

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public FacilityCreateTerm()
		{
		}

		/// <summary>
		/// Provides 'at time' translation.
		/// </summary>
		public override Expression Derivative(DataUnit unit)
		{
			return this.Create(unit);
		}

		/// <summary>
		/// Provides 'start' translation.
		/// </summary>
		public override Expression Gradient(DataUnit unit)
		{
			return this.Create(unit);
		}

		/// <summary>
		/// Each call creates a separate node, so two uses of the term yield two distinct
		/// facilities.
		/// </summary>
		private Expression Create(DataUnit unit)
		{
			var context = unit.GetContext();
			var index = counter++;
			var name = string.Concat("(create-facility-", index.ToString(), ")");
			var builder = new TimerNode(context, name);
			var value = builder.Value().Lookup("(value)");
			
			unit.GetInputs().AddUnit(value);
			// The facility is built through the init unit of the value.
			value.SetValue(new ReferenceComputation(value.GetInitUnit(), new App.Translation.FacilityOption()));

			return new MapReference(value);
		}

		public override string ToString()
		{
			return "Facility.create()";
		}

		static FacilityCreateTerm()
		{
			counter = 1L;
		}
	}
}
