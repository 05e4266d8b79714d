namespace Models
{
	/// <summary>
	/// An item shown as a tab: it gives the content of its tab.
	/// </summary>
	public interface ITabItem
	{
		object A();
	}
}
