/*
 * A test node descriptor whose only port is the name style, returned in a fresh array on each
 * call. The static constructor creates the instance that Instance returns.
 */
using App.Selection;
using Modifications;

namespace Diagrams.Styles
{
	public class ShapeTestNode : NodeDescriptor
	{
		private static readonly ShapeTestNode instance;

		public ShapeTestNode ()
		{
		}

		public override IContainer[] GetPorts ()
		{
			return new IContainer[] { NameStyle.Default };
		}

		public override string GetName ()
		{
			return "TestShapeNode";
		}

		public override string GetFullName ()
		{
			return "Test.TestShapeNode";
		}

		public static ShapeTestNode Instance {
			get {
				return instance;
			}
		}

		static ShapeTestNode ()
		{
			instance = new ShapeTestNode ();
		}
	}
}
