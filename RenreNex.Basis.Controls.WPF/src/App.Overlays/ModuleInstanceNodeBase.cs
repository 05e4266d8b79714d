using Model;
using Presentation;

namespace App.Overlays
{
	/// <summary>
	/// A node that stands for an instance of a module; its kind is described by the module
	/// instance descriptor.
	/// </summary>
	public abstract class ModuleInstanceNodeBase : ObservableShape
	{
		/// <summary>
		/// Creates the node with the given name.
		/// </summary>
		protected ModuleInstanceNodeBase(string name)
			: base(name)
		{
		}

		/// <summary>
		/// Returns the module instance descriptor.
		/// </summary>
		public override NodeDescriptor GetDescriptor()
		{
			return App.Graphing.ModuleInstance.classDef;
		}
	}
}
