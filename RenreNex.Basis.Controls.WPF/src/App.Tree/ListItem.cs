namespace App.Tree
{
	/// <summary>
	/// An item held by an ObservableList.
	/// </summary>
	public class ListItem
	{
	}
}
