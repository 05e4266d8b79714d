using App.Layout;
using Captions;
using Flows;
using Model;

namespace App.Graphing
{
	// Descriptor of the ModuleInstance item.
	public class ModuleInstance
		: NodeDescriptor
	{
		// Create a new definition.
		private ModuleInstance()
		{
		}

		// Return the item identifier.
		public override string ModuleId()
		{
				// The full name identifies the item, so changing it changes which items are
				// recognized as this one.
				return "RenreNex.Modules.ModuleInstance";
		}

		// Returns a brief name of item.
		public override string DisplayName()
		{
				return "Module Instance";
		}

		// Returns the element factories that will be slots.
		public override IDescribable[] Components()
		{
				// The same shared array is returned on every call, so a change to its entries
				// affects every caller.
				return description;
		}

		// The shared instance.
		public static readonly ModuleInstance classDef = new ModuleInstance();

		// Describes the elements of item.
		public static readonly IDescribable[] description =
			new IDescribable[]
			{
				AlternateProvider.Instance16,
				ImageItemFactory.Instance,
				DescribedItemFactory.Instance
			};
	}
}

namespace App.Overlays
{
	// Represents a module instance node.
	public class ModuleInstanceNode
		: ModuleInstanceNodeBase
	{
		// Create the new instance.
		public ModuleInstanceNode(string id)
			: base(id)
		{
		}

		// Return the shape.
		public override ShapeElement Data
		{
			get
			{
				// The cast holds only if the first slot of the descriptor produces a shape
				// element.
				return (ShapeElement)GetElements()[0];
			}
		}

		// Return the image.
		public override ImageItem Display
		{
			get
			{
				// Element 1 comes from the ImageItemFactory slot.
				return (ImageItem)GetElements()[1];
			}
		}
	}
}
