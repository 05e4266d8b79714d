namespace Simulation.Runtime.Events
{
	/// <summary>
	/// Handles a transaction on a result source.
	/// </summary>
	public delegate void ResultTransactionHandler(object sender, global::Simulation.Runtime.Events.ResultTransactionEventArgs args);
}
