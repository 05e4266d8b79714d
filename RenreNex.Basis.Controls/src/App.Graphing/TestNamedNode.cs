using Flows;
using Model;

namespace App.Graphing
{
	// Test NamedNode
	public class TestNamedNode
		: NodeDescriptor
	{
		// Returns the element factories that will be slots.
		public override IDescribable[] Components()
		{
			// The shape comes first and the label second, the order that the two-element nodes
			// index.
			return new IDescribable[]
			{
				ShapeFactory.Instance,
				LabelFactory.Instance
			};
		}

		// Returns a brief name of item.
		public override string DisplayName()
		{
			return "TestNamedNode";
		}

		// Get the item identifier.
		public override string ModuleId()
		{
			// The full name uses the Test namespace prefix as the other test descriptors do.
			return "Test.TestNamedNode";
		}

		// Return the shared instance.
		public static TestNamedNode Instance
		{
			get
			{
				return instance;
			}
		}

		// The shared instance.
		private static readonly TestNamedNode instance = new TestNamedNode();
	}
}
