namespace Presentation
{
	/// <summary>
	/// A decorator that resizes its node with the corner handles.
	/// </summary>
	public interface IResizeDecorator : INodeDecorator
	{
	}
}
