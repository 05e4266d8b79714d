using App.Layout;
using Captions;
using Model;

namespace App.Graphing
{
	// Descriptor of the ModuleInstanceOutput item.
	public class ModuleInstanceOutput
		: NodeDescriptor
	{
		// Create a new definition.
		private ModuleInstanceOutput()
		{
		}

		// Return the item identifier.
		public override string ModuleId()
		{
			// The output item has an identifier of its own, apart from ModuleInstance.
			return "RenreNex.Modules.ModuleInstanceOutput";
		}

		// Returns a brief name of item.
		public override string DisplayName()
		{
			return "Module Instance Output";
		}

		// Returns the element factories that will be slots.
		public override IDescribable[] Components()
		{
			// The same shared array is returned on every call, so a change to its entries
			// affects every caller.
			return description;
		}

		// The shared instance.
		public static readonly ModuleInstanceOutput classDef = new ModuleInstanceOutput();

		// Describes the elements of item.
		public static readonly IDescribable[] description =
			new IDescribable[]
			{
				StandardProvider.Instance15,
				ImageItemFactory.Instance,
				DescribedItemFactory.Instance
			};
	}
}
