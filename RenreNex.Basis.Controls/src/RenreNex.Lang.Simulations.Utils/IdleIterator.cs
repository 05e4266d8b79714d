using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Simulation.Qualeto;
using Simulation.Qualeto.Results;
using Simulation.Qualeto.Results.Transform;
using Simulation.Qualeto.Results.IO;
using Simulation.Qualeto.Results.Locale;

namespace RenreNex.Lang.Simulations.Utils
{
	/// <summary>
	/// Provides the static function Iterate() that provides method of the SimulationIterator object.
	/// </summary>
	public class IdleIterator
	{
		public static void Iterate (SimulationContext ctx, Simulation<ResultSet> results)
		{
			// Time span, step, method and generator come from the context, so it must be fully set
			// up before this call.
			Specs specs = new Specs (ctx.StartTime, ctx.StopTime, ctx.DTime, ctx.QualetoMethod, ctx.QualetoGeneratorType);
			SimulationModule.Run (specs, results);
		}
	}
}
