using System;

namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// Defines a critical error that can occur when generating a model code.
	/// </summary>
	[Serializable]
	public class SimulationException: Exception
	{
		/// <summary>
		/// Create a new exception.
		/// </summary>
		public SimulationException() : base()
		{		
		}

		/// <summary>
		/// Create an exception with the specified message of exception.
		/// </summary>
		public SimulationException(string message) : base(message)
		{		
		}
	}
}
