namespace Flows
{
	/// <summary>
	/// A handle that changes the shape of its node.
	/// </summary>
	public interface IShapeHandle
	{
	}
}
