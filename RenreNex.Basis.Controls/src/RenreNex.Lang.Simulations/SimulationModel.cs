namespace RenreNex.Lang.Simulations
{
	using System;

	///<summary>
	/// Represents a simulation model.
	///</summary>
	public abstract class SimulationModel : IDisposable
	{
		///<summary>
		/// Return a initialized parameter collection.
		///</summary>
		public abstract SimulationParameterCollection Parameters {
			// Returns initialized parameters, which can be changed and passed to the second
			// Simulate overload.
			get;
		}

		///<summary>
		/// Run the simulation model.
		///</summary>
		///<param name="run">	The launched evaluation.</param>
		public abstract SimulationIterator Simulate(SimulationRun run);

		///<summary>
		/// Run the simulation model.
		///</summary>
		///<param name="run">	The launched evaluation.</param>
		///<param name="parameters">	The parameters of the evaluation.</param>
		public abstract SimulationIterator Simulate(SimulationRun run, SimulationParameterCollection parameters);

		///<summary>
		/// Release the model.
		///</summary>
		public abstract void Dispose();
	}

	///<summary>
	/// Represents the randomness used by the simulator.
	///</summary>
	public enum SimulationRandomness
	{
		/// <summary> Simulator uses a simple random number generator.</summary>
		Simple = 0,
		/// <summary> Simulator uses a simple random number generator with a custom seed.</summary>
		SimpleWithSeed = 1,
		/// <summary> A strong random number simulator is used.</summary>
		Strong = 2
	}
}
