namespace Simulation.Runtime.Events
{
	/// <summary>
	/// Handles a change of a result source.
	/// </summary>
	public delegate void ResultSourceHandler(object sender, global::Simulation.Runtime.Results.IResultSourceState source);
}
