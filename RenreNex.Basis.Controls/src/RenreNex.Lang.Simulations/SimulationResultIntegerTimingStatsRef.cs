using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Results;

namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// Represents a result data source that returns a timing statistics based on integer values.
	/// </summary>
	public class SimulationResultIntegerTimingStatsRef
	{
		private readonly ResultRefProxy<TimingStats<int>> refProxy;

		/// <summary>
		/// Initialize a new instance of the result ref.
		/// </summary>
		public SimulationResultIntegerTimingStatsRef (ResultRefProxy<TimingStats<int>> refProxy)
		{
			this.refProxy = refProxy;
		}
		
		/// <summary>
		/// Write a value into the result composed by simulation.
		/// </summary>
		public void WriteValue (TimingStats<int> value, SimulationPoint point)
		{
			// The write is run straight away at that point.
			RefModule.Write (value, this.refProxy.Ref).Invoke.Invoke (point.Point);
		}
	}
}
