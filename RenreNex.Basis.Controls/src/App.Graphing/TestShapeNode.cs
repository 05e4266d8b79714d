using Flows;
using Model;

namespace App.Graphing
{
	// Test ShapeNode
	public class TestShapeNode
		: NodeDescriptor
	{
		// Returns the element factories that will be slots.
		public override IDescribable[] Components()
		{
			// The single shape slot becomes element 0 of the node.
			return new IDescribable[]
			{
				ShapeFactory.Instance
			};
		}

		// Returns a brief name of item.
		public override string DisplayName()
		{
			return "TestShapeNode";
		}

		// Get the item identifier.
		public override string ModuleId()
		{
			// The full name is the identifier of the item, separate from its display name.
			return "Test.TestShapeNode";
		}

		// Return the shared instance.
		public static TestShapeNode Instance
		{
			get
			{
				return instance;
			}
		}

		// The shared instance.
		private static readonly TestShapeNode instance = new TestShapeNode();
	}
}
