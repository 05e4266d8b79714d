/*
 * A test node descriptor whose ports are a name style followed by the Modifications text style, in
 * a fresh array on each call. The static constructor makes its shared instance.
 */
using App.Selection;
using Modifications;

namespace Diagrams.Styles
{
	public class TextTestNode : NodeDescriptor
	{
		private static readonly TextTestNode instance;

		public TextTestNode ()
		{
		}

		public override IContainer[] GetPorts ()
		{
			return new IContainer[] { NameStyle.Default, Modifications.TextStyle.Default };
		}

		public override string GetName ()
		{
			return "TestTextNode";
		}

		public override string GetFullName ()
		{
			return "Test.TestTextNode";
		}

		public static TextTestNode Instance {
			get {
				return instance;
			}
		}

		static TextTestNode ()
		{
			instance = new TextTestNode ();
		}
	}
}
