namespace Simulation.Runtime.Events
{
	/// <summary>
	/// Handles a transaction on a result source.
	/// </summary>
	public delegate void P(object sender, global::Simulation.Runtime.Events.ResultTransactionEventArgs args);
}
