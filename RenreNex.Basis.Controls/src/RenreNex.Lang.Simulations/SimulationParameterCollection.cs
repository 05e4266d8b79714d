using System;
using System.Collections;

namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// Represents a collection of simulation parameters.
	/// </summary>
	[Serializable]
	public class SimulationParameterCollection: SimulationObjectCollection
	{
		/// <summary>
		/// Create a new collection of parameters with the specified array of simulation parameters.
		/// </summary>
		public SimulationParameterCollection (IList parameters) : base(parameters)
		{
		}

		/// <summary>
		/// Return a simulation parameter with the specified index in the collection.
		/// </summary>
		public new SimulationParameter this [int index]
		{
			get
			{
				// Throws InvalidCastException if an element is not a parameter.
				return (SimulationParameter) base.objects [index];
			}
		}

		/// <summary>
		/// Clone this object.
		/// </summary>
		public override Object Clone()
		{
			// The copy is a new list of cloned parameters.
			return new SimulationParameterCollection (base.CloneObjects ());
		}

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		public override bool Equals (Object o)
		{
			// Only another parameter collection can be equal, even with matching elements.
			return o is SimulationParameterCollection && base.Equals (o);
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
