namespace RenreNex.Lang.Simulations.Exceptions
{
	using System;

	///<summary>
	/// An exception when trying to process
	/// a simulation with the invalid simulation spec.
	///</summary>
	[Serializable]
	public class InvalidDTimeException : SimulationException
	{
		///<summary>
		/// Create an instance of the class.
		///</summary>
		public InvalidDTimeException() : base("The integration time step parameter dt must be positive") { }
	}

	///<summary>
	/// An exception when trying to process
	/// a simulation with the invalid simulation method.
	///</summary>
	[Serializable]
	public class InvalidMethodException : SimulationException
	{
		///<summary>
		/// Create an instance of the class.
		///</summary>
		public InvalidMethodException() : base("The integration method must match with the integration process to be used") { }
	}

	///<summary>
	/// An exception when trying to modify
	/// the size of an array.
	///</summary>
	[Serializable]
	public class ModifiedArrayDimensionException : SimulationException
	{
		///<summary>
		/// Create an instance of the class.
		///</summary>
		public ModifiedArrayDimensionException() : base("The array dimension cannot be modified") { }
	}

	///<summary>
	/// An exception when trying to modify
	/// the simulation spec.
	///</summary>
	[Serializable]
	public class ModifiedStartTimeException : SimulationException
	{
		///<summary>
		/// Create an instance of the class.
		///</summary>
		public ModifiedStartTimeException() : base("Variable starttime cannot be modified") { }
	}

	///<summary>
	/// An exception when trying to process the simulation results.
	///</summary>
	[Serializable]
	public class NotIteratedException : SimulationException
	{
		///<summary>
		/// Create an instance of the class.
		///</summary>
		public NotIteratedException() : base("The process is not yet iterated") { }
	}
}
