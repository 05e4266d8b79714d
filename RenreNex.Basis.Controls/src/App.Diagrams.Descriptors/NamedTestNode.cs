/*
 * A node descriptor with a name-style port followed by a text-style port and fixed test names. The
 * static constructor makes its shared instance, though the public constructor still lets callers
 * build more.
 */
using App.Selection;
using Modifications;

namespace App.Diagrams.Descriptors
{
	public class NamedTestNode : NodeDescriptor
	{
		private static readonly NamedTestNode instance;

		public NamedTestNode ()
		{
		}

		public override IContainer[] GetPorts ()
		{
			return new IContainer[] { NameStyle.Default, TextStyle.Default };
		}

		public override string GetName ()
		{
			return "TestNamedNode";
		}

		public override string GetFullName ()
		{
			return "Test.TestNamedNode";
		}

		public static NamedTestNode Instance {
			get {
				return instance;
			}
		}

		static NamedTestNode ()
		{
			instance = new NamedTestNode ();
		}
	}
}
