using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Simulation.Qualeto.Results;
using Simulation.Qualeto.Blocks;

namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// Represents a result data source that returns the link chain, which is associated with a dictionary.
	/// </summary>
	public class SimulationResultDictionaryLinkChainRef
	{
		private readonly Lazy<LinkChain<FSharpMap<string,Object>>> refProxy;

		/// <summary>
		/// Initialize a new instance of the result ref.
		/// </summary>
		public SimulationResultDictionaryLinkChainRef (Lazy<LinkChain<FSharpMap<string,Object>>> refProxy)
		{
			// Only holds the lazy link chain; this class gives no member that reads it.
			this.refProxy = refProxy;
		}
	}
}
