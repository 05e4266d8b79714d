using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Results;

namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// Represents a result data source that returns a double value.
	/// </summary>
	public class SimulationResultDoubleRef
	{
		private readonly ResultRefProxy<double> refProxy;

		/// <summary>
		/// Initialize a new instance of the result ref.
		/// </summary>
		public SimulationResultDoubleRef (ResultRefProxy<double> refProxy)
		{
			this.refProxy = refProxy;
		}
		
		/// <summary>
		/// Write a value into the result composed by simulation.
		/// </summary>
		public void WriteValue (double value, SimulationPoint point)
		{
			// The write is built as a computation and then run right away at the given point.
			RefModule.Write (value, this.refProxy.Ref).Invoke.Invoke (point.Point);
		}
	}
}
