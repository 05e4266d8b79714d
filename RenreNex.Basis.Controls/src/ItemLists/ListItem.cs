namespace ItemLists
{
	/// <summary>
	/// An item of a list that an item collection holds.
	/// </summary>
	public class ListItem
	{
	}
}
