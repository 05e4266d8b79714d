using System;
using Microsoft.FSharp.Core;
using Simulation.Qualeto.Results;
using Simulation.Qualeto.Blocks;

namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// Represents a result data source that returns the <see cref="Queue"/> object.
	/// </summary>
	public class SimulationResultQueueRef
	{
		private readonly Lazy<Queue> refProxy;

		/// <summary>
		/// Initialize a new instance of the result ref.
		/// </summary>
		public SimulationResultQueueRef (Lazy<Queue> refProxy)
		{
			// Only holds the lazy queue reference.
			this.refProxy = refProxy;
		}
	}
}
