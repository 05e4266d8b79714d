namespace Presentation
{
	/// <summary>
	/// The object a node hands out to decorate it while it is edited: which handles it shows.
	/// </summary>
	public interface INodeDecorator
	{
	}
}
