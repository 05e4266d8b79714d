namespace RenreNex.Lang.Simulations.Parameters
{
	using System;

	///<summary>
	/// Represents a simulation boolean parameter.
	///</summary>
	[Serializable]
	public class BooleanParameter : SimulationParameter
	{
		///<summary>
		/// Gets or sets the value of the parameter.
		///</summary>
		public Boolean number;
		///<summary>
		/// Gets or sets the value of the parameter.
		///</summary>
		public Boolean Number {
			// The property and the public field are the same storage.
			get { return number; }
			set { number = value; }
		}

		///<summary>
		/// Create an instance of the class.
		///</summary>
		///<param name="id">	The id.</param>
		///<param name="name">	The name.</param>
		///<param name="number">	The value of the parameter.</param>
		public BooleanParameter(long id, string name, Boolean number) : base(id, name) {
			this.number = number;
		}

		/// <summary>
		/// Clone the simulation parameter.
		/// </summary>
		public override object Clone() {
			// Builds a new parameter with the same id, name and value.
			return new BooleanParameter(id, name, number);
		}

		/// <summary>
		/// Compare two instances of the simulation parameters.
		/// </summary>
		public override bool Equals(object o) {
			BooleanParameter op = o as BooleanParameter;
			// Equal only when the base data match and the other object is a BooleanParameter with
			// the same value.
			return op != null && base.Equals(o) && op.number == number;
		}

		/// <summary>
		/// Return a hash code for the simulation parameter.
		/// </summary>
		public override int GetHashCode() { return base.GetHashCode() ^ number.GetHashCode(); }
	}

	///<summary>
	/// Represents a simulation double parameter.
	///</summary>
	[Serializable]
	public class DoubleParameter : SimulationParameter
	{
		///<summary>
		/// Gets or sets the value of the parameter.
		///</summary>
		public double number;
		///<summary>
		/// Gets or sets the value of the parameter.
		///</summary>
		public double Number {
			get { return number; }
			set { number = value; }
		}

		///<summary>
		/// Create an instance of the class.
		///</summary>
		///<param name="id">	The id.</param>
		///<param name="name">	The name.</param>
		///<param name="number">	The value of the parameter.</param>
		public DoubleParameter(long id, string name, double number) : base(id, name) {
			this.number = number;
		}

		/// <summary>
		/// Clone the simulation parameter.
		/// </summary>
		public override object Clone() {
			// Builds a new parameter with the same id, name and value.
			return new DoubleParameter(id, name, number);
		}

		/// <summary>
		/// Compare two instances of the simulation parameters.
		/// </summary>
		public override bool Equals(object o) {
			DoubleParameter op = o as DoubleParameter;
			// Doubles are compared with ==, so NaN never equals itself and 0.0 equals -0.0.
			return op != null && base.Equals(o) && op.number == number;
		}

		/// <summary>
		/// Return a hash code for the simulation parameter.
		/// </summary>
		public override int GetHashCode() { return base.GetHashCode() ^ number.GetHashCode(); }
	}

	///<summary>
	/// Represents a simulation integer parameter.
	///</summary>
	[Serializable]
	public class IntegerParameter : SimulationParameter
	{
		/// <summary>
		/// The property and the public field are the same storage.
		/// </summary>
		public int number;
		public int Number {
			get { return number; }
			set { number = value; }
		}

		public IntegerParameter(long id, string name, int number) : base(id, name) {
			this.number = number;
		}

		public override object Clone() {
			return new IntegerParameter(id, name, number);
		}

		public override bool Equals(object o) {
			IntegerParameter op = o as IntegerParameter;
			// Equal only when the base data match and the other object is an IntegerParameter with
			// the same value.
			return op != null && base.Equals(o) && op.number == number;
		}

		/// <summary>
		/// The hash mixes the base hash with the value, matching Equals.
		/// </summary>
		public override int GetHashCode() { return base.GetHashCode() ^ number.GetHashCode(); }
	}
}
