using System;

namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// Represents the simulation model function.
	/// </summary>
	[Serializable]
	public class SimulationFunction: SimulationObject
	{
		/// <summary>
		/// Create a new simulation function with the specified identifier and name.
		/// </summary>
		public SimulationFunction (long id, string name) : base(id, name)
		{
		}

		/// <summary>
		/// Clone this object.
		/// </summary>
		public override Object Clone()
		{
			// A function has no state beyond id and name, so the clone compares equal to the
			// source.
			return new SimulationFunction (this.id, this.name);
		}

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		public override bool Equals (Object o)
		{
			// The type test keeps a function from equalling a table or other object with the same
			// id and name.
			return (o is SimulationFunction) && base.Equals (o);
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
