using App.Layout;
using Model;

namespace App.Graphing
{
	// Test LinkNode
	public class TestLinkNode
		: NodeDescriptor
	{
		// Returns the element factories that will be slots.
		public override IDescribable[] Components()
		{
			// The single slot gives the curve at element index 0.
			return new IDescribable[]
			{
				CurveFactory.Instance
			};
		}

		// Returns a brief name of item.
		public override string DisplayName()
		{
			return "TestLinkNode";
		}

		// Get the item identifier.
		public override string ModuleId()
		{
			// The full name is the identifier of the item, separate from its display name.
			return "Test.TestLinkNode";
		}

		// Return the shared instance.
		public static TestLinkNode Instance
		{
			get
			{
				return instance;
			}
		}

		// The shared instance.
		private static readonly TestLinkNode instance = new TestLinkNode();
	}
}
