using App.Layout;
using Flows;
using Model;

namespace App.Graphing
{
	// Test BindingNode
	public class TestBindingNode
		: NodeDescriptor
	{
		// Returns the element factories that will be slots.
		public override IDescribable[] Components()
		{
			// The slot order gives the shape as element 0 and the image as element 1, the
			// order the nodes read them in.
			return new IDescribable[]
			{
				ShapeFactory.Instance,
				ImageItemFactory.Instance
			};
		}

		// Returns a brief name of item.
		public override string DisplayName()
		{
			// The display name and the full name are fixed strings, so renaming the class does
			// not change them.
			return "TestBindingNode";
		}

		// Get the item identifier.
		public override string ModuleId()
		{
			return "Test.TestBindingNode";
		}

		// Return the shared instance.
		public static TestBindingNode Instance
		{
			get
			{
				// A single shared descriptor is created at type initialization.
				return instance;
			}
		}

		// The shared instance.
		private static readonly TestBindingNode instance = new TestBindingNode();
	}
}
