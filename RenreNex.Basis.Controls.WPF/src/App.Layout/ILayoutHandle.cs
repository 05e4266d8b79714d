namespace App.Layout
{
	/// <summary>
	/// A handle that changes the layout of its node.
	/// </summary>
	public interface ILayoutHandle
	{
	}
}
