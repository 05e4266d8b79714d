namespace RenreNex.Lang.Simulations
{
	/// <summary>
	/// How a simulation job runs its experiment.
	/// </summary>
	public enum ExecutionMode
	{
		/// <summary>
		/// The runs go one after another on another thread.
		/// </summary>
		Default
	}
}
