namespace Models
{
	/// <summary>
	/// A layout shape of a view of a model, attached to and detached from the model.
	/// </summary>
	public class LayoutShape
	{
	}
}
