using System;

namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// Represents a simulation object that has an identifier and name.
	/// </summary>
    [Serializable]
    public abstract class SimulationObject
	{
		/// <summary>
		/// Holds the unique object identifier.
		/// </summary>
		protected readonly long id;

		/// <summary>
		/// Hold the object name.
		/// </summary>
		protected readonly string name;

		/// <summary>
		/// Create a new object with the specified identifier and name.
		/// </summary>
	    protected SimulationObject (long id, string name)
	    {
		    // The name may be null at construction, but GetHashCode then throws.
		    this.id = id;
		    this.name = name;
	    }

		/// <summary>
		/// Return an object identifier.
		/// </summary>
		public long Id
		{
			get
			{
				return this.id;
			}
		}

		/// <summary>
		/// Return an object name.
		/// </summary>
		public string Name
		{
			get
			{
				return this.name;
			}
		}

		/// <summary>
		/// Clone this object.
		/// </summary>
		public abstract Object Clone();

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		public override bool Equals (Object o)
		{
			SimulationObject p = (o as SimulationObject);
			// Name comparison uses string ==, so it is case-sensitive and two null names are
			// equal.
			return (p != null) && (p.id == this.id) && (p.name == this.name);
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		public override int GetHashCode()
		{
			// Calls GetHashCode on the name, so a null name throws NullReferenceException.
			return this.id.GetHashCode () ^ this.name.GetHashCode ();
		}
    }
}
