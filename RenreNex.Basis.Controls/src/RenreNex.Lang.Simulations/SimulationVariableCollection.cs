using System;
using System.Collections;

namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// Represents a collection of simulation variables.
	/// </summary>
	[Serializable]
	public class SimulationVariableCollection: SimulationObjectCollection
	{
		/// <summary>
		/// Create a new collection of variables with the specified array of simulation variables.
		/// </summary>
		public SimulationVariableCollection (IList variables) : base(variables)
		{
		}

		/// <summary>
		/// Return a simulation variable with the specified index in the collection.
		/// </summary>
		public new SimulationVariable this [int index]
		{
			get
			{
				// Throws InvalidCastException if an element is not a variable.
				return (SimulationVariable) this.objects [index];
			}
		}

		/// <summary>
		/// Clone this object.
		/// </summary>
		public override Object Clone()
		{
			// The copy is a new list of cloned variables.
			return new SimulationVariableCollection (base.CloneObjects ());
		}

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		public override bool Equals (Object o)
		{
			// Only another variable collection can be equal.
			return o is SimulationVariableCollection && base.Equals (o);
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}
	}
}
