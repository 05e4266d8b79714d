namespace RenreNex.Lang.Simulations
{
	using System;

	///<summary>
	/// Evaluates the iterations of a simulation model.
	///</summary>
	public interface SimulationIterator : IDisposable
	{
		///<summary>
		/// Return the parameters used to run the model.
		///</summary>
		SimulationRun Run {
			// The run settings this iterator was created for.
			get;
		}
		///<summary>
		/// Return the declared constants of the used simulation model.
		///</summary>
		SimulationConstantCollection Constants {
			get;
		}
		///<summary>
		/// Return the declared variables of the used simulation model.
		///</summary>
		SimulationVariableCollection Variables {
			get;
		}
		///<summary>
		/// Return the declared tables of the used simulation model.
		///</summary>
		SimulationTableCollection Tables {
			get;
		}
		///<summary>
		/// Return the declared functions of the used simulation model.
		///</summary>
		SimulationFunctionCollection Functions {
			get;
		}

		///<summary>
		/// Returns the method of integration required to use the given iterator.
		///</summary>
		SimulationMethod Method {
			// Each iterator needs a particular integration method; a mismatch is reported as an
			// invalid method.
			get;
		}

		///<summary>
		/// Initialize the iterator before simulation.
		///</summary>
		///<param name="run">	The specified run.</param>
		///<param name="parameters">	The initialized parameter collection.</param>
		void Initialize(SimulationRun run, SimulationParameterCollection parameters);

		///<summary>
		/// Correct the data in the iterator after the integration
		/// of the system of differential equations.
		///</summary>
		///<param name="parameters">	The corrected parameter collection.</param>
		///<param name="point">	The corrected simulation point.</param>
		void Correct(SimulationParameterCollection parameters, SimulationPoint point);

		///<summary>
		/// Iterate the simulation model at given point.
		/// <param name="point">The simulation point.</param>
		///</summary>
		void Iterate(SimulationPoint point);
	}

	///<summary>
	/// Specifies an integration method to carry out the modelling.
	///</summary>
	public enum SimulationMethod
	{
		/// <summary> The Euler method of integration.</summary>
		Euler = 0,
		/// <summary> The Runge-Kutta 2nd order method of integration.</summary>
		RungeKutta2 = 1,
		/// <summary> The Runge-Kutta 4th order method of integration.</summary>
		RungeKutta4 = 2
	}
}
