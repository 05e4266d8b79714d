using System;
using System.Collections;

namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// Represents a collection of simulation constants.
	/// </summary>
	[Serializable]
	public class SimulationConstantCollection: SimulationObjectCollection
	{
		/// <summary>
		/// Create a new collection of constants with the specified array of simulation constants.
		/// </summary>
		public SimulationConstantCollection (IList constants) : base(constants)
		{
		}

		/// <summary>
		/// Return a simulation parameter with the specified index in the collection.
		/// </summary>
		public new SimulationConstant this [int index]
		{
			get
			{
				// The cast throws InvalidCastException if the list was filled with another kind of
				// object.
				return (SimulationConstant) this.objects [index];
			}
		}

		/// <summary>
		/// Clone this object.
		/// </summary>
		public override Object Clone ()
		{
			// The clone gets a new ArrayList of cloned elements, so edits to the source list do
			// not show in the copy.
			return new SimulationConstantCollection (base.CloneObjects ());
		}

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		public override bool Equals (Object o)
		{
			// Both sides must be constant collections; a parameter collection with the same
			// elements is not equal.
			return o is SimulationConstantCollection && base.Equals (o);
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
