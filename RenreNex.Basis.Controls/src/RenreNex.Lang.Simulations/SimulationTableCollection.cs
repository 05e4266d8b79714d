using System;
using System.Collections;

namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// Represents a collection of simulation tables.
	/// </summary>
	[Serializable]
	public class SimulationTableCollection: SimulationObjectCollection
	{
		/// <summary>
		/// Create a new collection of tables with the specified simulation tables array.
		/// </summary>
		public SimulationTableCollection (IList tables) : base(tables)
		{
		}

		/// <summary>
		/// Return a simulation table with the specified index in the collection.
		/// </summary>
		public new SimulationTable this [int index]
		{
			get
			{
				// Throws InvalidCastException if an element is not a table.
				return (SimulationTable) this.objects [index];
			}
		}

		/// <summary>
		/// Clone this object.
		/// </summary>
		public override Object Clone ()
		{
			// The copy holds cloned tables in a new list.
			return new SimulationTableCollection (base.CloneObjects ());
		}

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		public override bool Equals (Object o)
		{
			// Only another table collection can be equal.
			return o is SimulationTableCollection && base.Equals (o);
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
