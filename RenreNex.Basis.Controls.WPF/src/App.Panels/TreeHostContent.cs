using App.Tree;

namespace App.Panels
{
	/// <summary>
	/// The content of a tree host: it makes the item that shows it.
	/// </summary>
	public abstract class TreeHostContent
	{
		/// <summary>
		/// Creates the root item that shows this content.
		/// </summary>
		public abstract TreeItem CreateView();
	}
}
