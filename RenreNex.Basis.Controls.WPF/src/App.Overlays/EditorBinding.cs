using Presentation;

namespace App.Overlays
{
	/// <summary>
	/// A node bound to the editor of what it shows.
	/// </summary>
	public abstract class EditorBinding : ObservableShape
	{
		/// <summary>
		/// Creates the node with the given name.
		/// </summary>
		protected EditorBinding(string name)
			: base(name)
		{
		}
	}
}
