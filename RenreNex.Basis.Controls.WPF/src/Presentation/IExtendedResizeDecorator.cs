namespace Presentation
{
	/// <summary>
	/// A decorator that resizes its node with the corner handles and the handles between them.
	/// </summary>
	public interface IExtendedResizeDecorator : IResizeDecorator
	{
	}
}
