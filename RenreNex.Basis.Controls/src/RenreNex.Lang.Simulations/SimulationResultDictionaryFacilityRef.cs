using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Simulation.Qualeto.Results;
using Simulation.Qualeto.Blocks;

namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// Represents a result data source that returns the <see cref="Facility"/> object.
	/// </summary>
	public class SimulationResultDictionaryFacilityRef
	{
		private readonly Lazy<Facility<FSharpMap<string,Object>>> refProxy;

		/// <summary>
		/// Initialize a new instance of the result ref.
		/// </summary>
		public SimulationResultDictionaryFacilityRef (Lazy<Facility<FSharpMap<string,Object>>> refProxy)
		{
			// Only holds the lazy facility; this class gives no member that reads it.
			this.refProxy = refProxy;
		}
	}
}
