namespace Presentation
{
	/// <summary>
	/// A decorator whose node is laid out by it.
	/// </summary>
	public interface ILayoutTarget
	{
	}
}
