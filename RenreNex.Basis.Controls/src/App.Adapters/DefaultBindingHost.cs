using Adapters;
using App.Contexts;
using App.Core;
using Wrappers;

namespace App.Adapters
{
	/// <summary>
	/// Defines the default data source.
	/// </summary>
	public class DefaultBindingHost : BindingHost
	{
		/// <summary>
		/// Creates a new data source.
		/// </summary>
		/// <param name="source">A source that should use the data source.</param>
		public DefaultBindingHost(IBindingSource source) : base(source)
		{
		} // DefaultBindingHost

		/// <summary>
		/// Creates a new binding.
		/// </summary>
		/// <param name="args">The arguments that hold the binder.</param>
		/// <returns>A new binding.</returns>
		protected override BindableCollection CreateBinding(ModelEventArgs args)
		{
			// Runs inside the base constructor, before this class's constructor body; it relies
			// only on args, so no field of this class is needed yet. The default binding is the
			// model factory: each record of the binder gets a ModelRunner element.
			return new ModelFactory(args);
		} // CreateBinding
	} // DefaultBindingHost
} // App.Adapters
