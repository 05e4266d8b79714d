using System;

namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// Represents the simulation model variable.
	/// </summary>
	[Serializable]
	public class SimulationVariable: SimulationObject
	{
		/// <summary>
		/// Holds the value index.
		/// </summary>
		protected readonly int index;

		/// <summary>
		/// Holds the initial simulation time value.
		/// </summary>
		protected readonly double initNumber;

		/// <summary>
		/// Return the value index.
		/// </summary>
		public int Index
		{
			get
			{
				return this.index;
			}
		}

		/// <summary>
		/// Return the initial simulation time value.
		/// </summary>
		public double InitNumber
		{
			get
			{
				return this.initNumber;
			}
		}

		/// <summary>
		/// Create a new simulation variable with the specified identifier, name, value index and initial value.
		/// </summary>
		public SimulationVariable (long id, string name, int index, double initNumber) : base(id, name)
		{
			this.index = index;
			this.initNumber = initNumber;
		}

		/// <summary>
		/// Clone this object.
		/// </summary>
		public override Object Clone()
		{
			// Index and initial value are copied, so the clone equals the source.
			return new SimulationVariable (this.id, this.name, this.index, this.initNumber);
		}

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		public override bool Equals (Object o)
		{
			SimulationVariable c = (o as SimulationVariable);
			// A NaN initial value never compares equal under ==.
			return (c != null) && base.Equals (o) && (c.index == this.index) && (c.initNumber == this.initNumber);
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		public override int GetHashCode()
		{
			// The index goes into the XOR as a raw int.
			return base.GetHashCode () ^ this.index ^ this.initNumber.GetHashCode ();
		}
	}
}
