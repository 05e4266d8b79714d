using System;
using System.Collections;

namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// Represents a collection of simulation functions.
	/// </summary>
	[Serializable]
	public class SimulationFunctionCollection: SimulationObjectCollection
	{
		/// <summary>
		/// Create a new collection of functions with the specified simulation functions array.
		/// </summary>
		public SimulationFunctionCollection (IList functions) : base(functions)
		{
		}

		/// <summary>
		/// Return a simulation function with the specified index in the collection.
		/// </summary>
		public new SimulationFunction this [int index]
		{
			get
			{
				// Throws InvalidCastException if the list holds something other than functions.
				return (SimulationFunction) this.objects [index];
			}
		}

		/// <summary>
		/// Clone this object.
		/// </summary>
		public override Object Clone ()
		{
			// Elements are cloned one by one into a new list, so the copy shares no list with the
			// source.
			return new SimulationFunctionCollection (base.CloneObjects ());
		}

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		public override bool Equals (Object o)
		{
			// Only another function collection can be equal, even if the elements match.
			return o is SimulationFunctionCollection && base.Equals (o);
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
