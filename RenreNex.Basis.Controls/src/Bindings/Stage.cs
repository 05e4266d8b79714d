namespace Bindings
{
	/// <summary>
	/// A member of a plot that is about to change or has changed.
	/// </summary>
	public enum Stage
	{
		Data,
		Template,
		Kind,
		Title,
		DataStep,
		ShowMarks,
		ShowGrid
	}
}
