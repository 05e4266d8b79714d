using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Results;

namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// Represents a result data source that returns a sampling statistics based on integer values.
	/// </summary>
	public class SimulationResultIntegerSamplingStatsRef
	{
		private readonly ResultRefProxy<SamplingStats<int>> refProxy;

		/// <summary>
		/// Initialize a new instance of the result ref.
		/// </summary>
		public SimulationResultIntegerSamplingStatsRef (ResultRefProxy<SamplingStats<int>> refProxy)
		{
			this.refProxy = refProxy;
		}
		
		/// <summary>
		/// Write a value into the result composed by simulation.
		/// </summary>
		public void WriteValue (SamplingStats<int> value, SimulationPoint point)
		{
			// Builds the write and runs it at the point passed in.
			RefModule.Write (value, this.refProxy.Ref).Invoke.Invoke (point.Point);
		}
	}
}
