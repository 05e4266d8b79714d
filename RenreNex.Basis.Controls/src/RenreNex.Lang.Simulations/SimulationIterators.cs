using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Results;

namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// Provides with iterators for simulations.
	/// </summary>
	public class SimulationIterators
	{
		/// <summary>
		/// Priority for system dynamics.
		/// </summary>
		public const int SystemDynamicsPriority = 10001;

		/// <summary>
		/// Returns an Qualeto simulation for displaying the results.
		/// </summary>
		public static Simulation<ResultSet> SimulationResults (SimulationIterator process)
		{
			// Results come from the run's own model, not from the context's model.
			ResultModel model = process.Run.ResultModel;
			SimulationBuilder cmp = SimulationWorkflow.simulation;
			EventiveDelegate del = (Point p) =>
			{
				// Iteration 0 is the start time, so the iterator is called only from the first
				// step after it.
				if (p.Iteration > 0)
					process.Iterate (new SimulationPoint (p));
			};
			// PreInit runs first, then the per-step event is queued, then Init gives the result
			// set; the queued event has to exist before the run goes past the start time.
			return cmp.Combine<ResultSet> (model.PreInit (),
				cmp.Combine<ResultSet> (EventiveModule.RunInStartTime<Unit> (
					EventiveModule.EnqueueWithNextPhasedIntegTimesByPriority (SystemDynamicsPriority, 
						EventiveModule.FromDelegate (del))),
					model.Init ()));
		}
	}
}
