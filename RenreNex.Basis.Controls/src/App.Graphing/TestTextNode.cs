using Flows;
using Model;

namespace App.Graphing
{
	// Test TextNode
	public class TestTextNode
		: NodeDescriptor
	{
		// Returns the element factories that will be slots.
		public override IDescribable[] Components()
		{
			// The slot list and its order are the same as in TestNamedNode.
			return new IDescribable[]
			{
				ShapeFactory.Instance,
				LabelFactory.Instance
			};
		}

		// Returns a brief name of item.
		public override string DisplayName()
		{
			return "TestTextNode";
		}

		// Get the item identifier.
		public override string ModuleId()
		{
			// The full name is the identifier of the item, separate from its display name.
			return "Test.TestTextNode";
		}

		// Return the shared instance.
		public static TestTextNode Instance
		{
			get
			{
				return instance;
			}
		}

		// The shared instance.
		private static readonly TestTextNode instance = new TestTextNode();
	}
}
