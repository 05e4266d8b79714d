using System;

namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// Represents the simulation model table.
	/// </summary>
	[Serializable]
	public class SimulationTable: SimulationObject
	{
		/// <summary>
		/// Create the table with the specified identifier and name.
		/// </summary>
		public SimulationTable (long id, string name) : base(id, name)
		{
		}

		/// <summary>
		/// Clone this object.
		/// </summary>
		public override Object Clone()
		{
			// The clone has the same id and name, so it equals the source.
			return new SimulationTable (this.id, this.name);
		}

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		public override bool Equals (Object o)
		{
			// The type test keeps a table from equalling another kind of object with the same id
			// and name.
			return (o is SimulationTable) && base.Equals (o);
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
