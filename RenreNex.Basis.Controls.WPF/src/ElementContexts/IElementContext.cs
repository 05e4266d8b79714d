namespace ElementContexts
{
	/// <summary>
	/// The context an element is edited in: the point of it that is selected.
	/// </summary>
	public interface IElementContext
	{
	}
}
