using Presentation;

namespace App.Overlays
{
	/// <summary>
	/// A node that stands for a module of the model.
	/// </summary>
	public abstract class ModuleBase : ObservableShape
	{
		/// <summary>
		/// Creates the node with the given name.
		/// </summary>
		protected ModuleBase(string name)
			: base(name)
		{
		}
	}
}
