namespace Simulation.Runtime.Events
{
	using System;

	/// <summary>
	/// Describes a transaction on a result source.
	/// </summary>
	public class ResultTransactionEventArgs : EventArgs
	{
	}
}
