/*
 * A test node descriptor with one polygon-style port, returned in a new array on each call. A
 * shared instance made by the static constructor sits beside the public constructor.
 */
using App.Selection;
using Modifications;

namespace Diagrams.Styles
{
	public class PolygonalTestNode : NodeDescriptor
	{
		private static readonly PolygonalTestNode instance;

		public PolygonalTestNode ()
		{
		}

		public override IContainer[] GetPorts ()
		{
			return new IContainer[] { PolygonStyle.Default };
		}

		public override string GetName ()
		{
			return "TestPolygonalNode";
		}

		public override string GetFullName ()
		{
			return "Test.TestPolygonalNode";
		}

		public static PolygonalTestNode Instance {
			get {
				return instance;
			}
		}

		static PolygonalTestNode ()
		{
			instance = new PolygonalTestNode ();
		}
	}
}
