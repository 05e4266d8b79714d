namespace Accessors
{
	/// <summary>
	/// Reads the item that the accessor holds, as its subclasses' own kind.
	/// </summary>
	public abstract class AccessorBase : Shared.ItemSource
	{
		public object GetItem()
		{
			return Item;
		}
	}
}
