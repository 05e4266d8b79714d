namespace Simulation.Runtime.Results
{
	/// <summary>
	/// The state of a result source.
	/// </summary>
	public interface IResultSourceState
	{
		/// <summary>
		/// Return whether the source holds the results of its last run.
		/// </summary>
		bool E();

		/// <summary>
		/// Return whether the source is running.
		/// </summary>
		bool IsRunning();

		/// <summary>
		/// Return whether the model changed since the results were made.
		/// </summary>
		bool F();

		/// <summary>
		/// Drop the results and the change mark.
		/// </summary>
		void f();
	}
}
