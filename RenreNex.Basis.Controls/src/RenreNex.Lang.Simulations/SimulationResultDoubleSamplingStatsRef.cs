using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Results;

namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// Represents a result data source that returns a sampling statistics based on double values.
	/// </summary>
	public class SimulationResultDoubleSamplingStatsRef
	{
		private readonly ResultRefProxy<SamplingStats<double>> refProxy;

		/// <summary>
		/// Initialize a new instance of the result ref.
		/// </summary>
		public SimulationResultDoubleSamplingStatsRef (ResultRefProxy<SamplingStats<double>> refProxy)
		{
			this.refProxy = refProxy;
		}
		
		/// <summary>
		/// Write a value into the result composed by simulation.
		/// </summary>
		public void WriteValue (SamplingStats<double> value, SimulationPoint point)
		{
			// Builds the write and runs it at once at the given point.
			RefModule.Write (value, this.refProxy.Ref).Invoke.Invoke (point.Point);
		}
	}
}
