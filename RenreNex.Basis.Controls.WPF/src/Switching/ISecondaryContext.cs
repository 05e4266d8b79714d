namespace Switching
{
	/// <summary>
	/// The context of an element whose secondary point is selected.
	/// </summary>
	public interface ISecondaryContext : IPrimaryContext
	{
	}
}
