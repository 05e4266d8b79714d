namespace Simulation.Runtime.Tasks
{
	using Simulation.Qualeto.Results;

	/// <summary>
	/// Receives the result set of each run that a task completes.
	/// </summary>
	public interface IRunResultSink
	{
		void A(int runIndex, ResultSet results);
	}
}
