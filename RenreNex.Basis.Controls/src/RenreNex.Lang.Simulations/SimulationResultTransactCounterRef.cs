using System;
using Microsoft.FSharp.Core;
using Simulation.Qualeto.Results;
using Simulation.Qualeto.Blocks;

namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// Represents a result data source that returns the transact counter.
	/// </summary>
	public class SimulationResultTransactCounterRef
	{
		private readonly Lazy<TransactCounter> refProxy;

		/// <summary>
		/// Initialize a new instance of the result ref.
		/// </summary>
		public SimulationResultTransactCounterRef (Lazy<TransactCounter> refProxy)
		{
			// Only holds the lazy counter reference.
			this.refProxy = refProxy;
		}
	}
}
