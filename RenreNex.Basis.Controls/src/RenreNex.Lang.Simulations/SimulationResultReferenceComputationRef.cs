using System;
using Microsoft.FSharp.Core;
using Simulation.Qualeto.Results;

namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// Represents a result data source that returns a computable value.
	/// </summary>
	public class SimulationResultReferenceComputationRef<T>
	{
		private readonly Lazy<Simulation.Qualeto.Ref<T>> refProxy;

		/// <summary>
		/// Initialize a new instance of the result ref.
		/// </summary>
		public SimulationResultReferenceComputationRef (Lazy<Simulation.Qualeto.Ref<T>> refProxy)
		{
			// Keeps the lazy ref unforced; it is built only on first access.
			this.refProxy = refProxy;
		}
	}
}
