namespace Presentation
{
	/// <summary>
	/// A decorator that holds the shapes drawn for its node.
	/// </summary>
	public interface IShapeHost
	{
	}
}
