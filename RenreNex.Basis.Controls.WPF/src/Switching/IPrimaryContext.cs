namespace Switching
{
	/// <summary>
	/// The context of an element whose primary point is selected.
	/// </summary>
	public interface IPrimaryContext : ElementContexts.IElementContext
	{
	}
}
