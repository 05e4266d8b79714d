namespace App.Axes
{
	/// <summary>
	/// It represents an item with a name.
	/// </summary>
	public abstract class NamedItem : ItemBase
	{
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="name">The item name.</param>
		public NamedItem(string name) : base(name)
		{
		}
	}
}
