namespace Core
{
	/// <summary>
	/// Marks a handler target that the event chains keep in a list of its own: property chain
	/// links are told apart from the other subscribers by it.
	/// </summary>
	public interface IPropertyChainLink
	{
	}
}
