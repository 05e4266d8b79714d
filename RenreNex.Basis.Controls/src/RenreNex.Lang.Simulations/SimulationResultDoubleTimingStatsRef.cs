using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Results;

namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// Represents a result data source that returns a timing statistics based on double values.
	/// </summary>
	public class SimulationResultDoubleTimingStatsRef
	{
		private readonly ResultRefProxy<TimingStats<double>> refProxy;

		/// <summary>
		/// Initialize a new instance of the result ref.
		/// </summary>
		public SimulationResultDoubleTimingStatsRef (ResultRefProxy<TimingStats<double>> refProxy)
		{
			this.refProxy = refProxy;
		}
		
		/// <summary>
		/// Write a value into the result composed by simulation.
		/// </summary>
		public void WriteValue (TimingStats<double> value, SimulationPoint point)
		{
			// The write takes effect right away at the point given.
			RefModule.Write (value, this.refProxy.Ref).Invoke.Invoke (point.Point);
		}
	}
}
