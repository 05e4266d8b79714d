namespace RenreNex.Lang.Simulations.Utils
{
	using System.IO;

	using Simulation.Qualeto;
	using Simulation.Qualeto.Results;

	/// <summary>
	/// 	Provides a method to write the details of simulation runs into a text writer.
	///</summary>
	public class WritingIterator
	{
		/// <summary>
		/// Iterate the spec.
		/// </summary>
		///<param name="ctx">	The context.</param>
		///<param name="results">	The detailed results of simulation.</param>
		///<param name="writer">	The writer.</param>
		public static void Iterate(SimulationContext ctx, Simulation<ResultSet> results, TextWriter writer)
		{
			// The run's start, stop, step, integration method and generator type are copied from
			// the context into one spec value that the writer uses.
			var specs = new Specs(
				ctx.StartTime,
				ctx.StopTime,
				ctx.DTime,
				ctx.QualetoMethod,
				ctx.QualetoGeneratorType);

			// Results are written only at the integration time points given by the spec.
			ResultSetModule.WriteInIntegTimes(writer, specs, results);
		}
	}
}
