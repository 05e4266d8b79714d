using System;

namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// Represents the simulation model constant.
	/// </summary>
	[Serializable]
	public class SimulationConstant: SimulationObject
	{
		/// <summary>
		/// The double number constant.
		/// </summary>
		protected readonly double number;

		/// <summary>
		/// The double number constant that will be used for initial time in simulation.
		/// </summary>
		protected readonly double initNumber;

		/// <summary>
		/// Return the double number constant.
		/// </summary>
		public double Number
		{
			get
			{
				return this.number;
			}
		}

		/// <summary>
		/// Return the double number constant that will be used for initial time in simulation.
		/// </summary>
		public double InitNumber
		{
			get
			{
				return this.initNumber;
			}
		}

		/// <summary>
		/// Create a new simulation constant with the specified identifier, name and value.
		/// </summary>
		public SimulationConstant (long id, string name, double number) : base(id, name)
		{
			this.number = number;
			// The two-argument form uses the same value for the run and for the initial time, so
			// InitNumber equals Number.
			this.initNumber = number;
		}

		/// <summary>
		/// Create a new simulation constant with the specified identifier, name and value.
		/// </summary>
		public SimulationConstant (long id, string name, double number, double initNumber) : base(id, name)
		{
			this.number = number;
			this.initNumber = initNumber;
		}

		/// <summary>
		/// Clone this object.
		/// </summary>
		public override Object Clone()
		{
			// The copy keeps both numbers, so a clone compares equal to its source under Equals.
			return new SimulationConstant (this.id, this.name, this.number, this.initNumber);
		}

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		public override bool Equals (Object o)
		{
			SimulationConstant c = (o as SimulationConstant);
			// Both numbers compare with ==, so a constant holding NaN never equals anything, even
			// its own clone.
			return (c != null) && base.Equals (o) && (c.number == this.number) && (c.initNumber == this.initNumber);
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		public override int GetHashCode()
		{
			// XOR of the parts means a constant whose number equals its initNumber hashes the two
			// double hashes to zero, leaving only the base hash.
			return base.GetHashCode () ^ this.number.GetHashCode () ^ this.initNumber.GetHashCode ();
		}
	}
}
