/*
 * A node descriptor with one link-style port and fixed test names, shared through the instance the
 * static constructor makes. Its Model returns the shared equation model instance, not a model of
 * its own.
 */
using App.Selection;
using Modifications;

namespace App.Diagrams.Descriptors
{
	public class EquationContainer : NodeDescriptor
	{
		private static readonly EquationContainer instance;

		public EquationContainer ()
		{
		}

		public override IContainer[] GetPorts ()
		{
			return new IContainer[] { LinkStyle.Default };
		}

		public override string GetName ()
		{
			return "TestLinkNode";
		}

		public override string GetFullName ()
		{
			return "Test.TestLinkNode";
		}

		/// <summary>
		/// The equation that the container holds.
		/// </summary>
		public EquationModel Model {
			get {
				return EquationModel.Instance;
			}
		}

		public static EquationContainer Instance {
			get {
				return instance;
			}
		}

		static EquationContainer ()
		{
			instance = new EquationContainer ();
		}
	}
}
