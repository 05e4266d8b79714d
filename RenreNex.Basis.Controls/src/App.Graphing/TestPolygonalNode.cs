using Flows;
using Model;

namespace App.Graphing
{
	// Test PolygonalNode
	public class TestPolygonalNode
		: NodeDescriptor
	{
		// Returns the element factories that will be slots.
		public override IDescribable[] Components()
		{
			// The single polygon slot becomes element 0 of the node.
			return new IDescribable[]
			{
				PolygonFigureFactory.Instance
			};
		}

		// Returns a brief name of item.
		public override string DisplayName()
		{
			return "TestPolygonalNode";
		}

		// Get the item identifier.
		public override string ModuleId()
		{
			// The full name is the identifier and must stay unique among the descriptors.
			return "Test.TestPolygonalNode";
		}

		// Return the shared instance.
		public static TestPolygonalNode Instance
		{
			get
			{
				return instance;
			}
		}

		// The shared instance.
		private static readonly TestPolygonalNode instance = new TestPolygonalNode();
	}
}
