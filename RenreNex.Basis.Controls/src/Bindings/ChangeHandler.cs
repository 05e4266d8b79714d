namespace Bindings
{
	/// <summary>
	/// Handles a change of a member of a plot.
	/// </summary>
	public delegate void ChangeHandler(Flows.Plot plot, Stage member);
}
