using System;
using Microsoft.FSharp.Core;
using Simulation.Qualeto.Results;
using Simulation.Qualeto.Blocks;

namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// Represents a result data source that returns the <see cref="Storage"/> object.
	/// </summary>
	public class SimulationResultStorageRef
	{
		private readonly Lazy<Storage> refProxy;

		/// <summary>
		/// Initialize a new instance of the result ref.
		/// </summary>
		public SimulationResultStorageRef (Lazy<Storage> refProxy)
		{
			// Only holds the lazy storage reference.
			this.refProxy = refProxy;
		}
	}
}
