using App.Selection;
using Modifications;

namespace App.Diagrams.Descriptors
{
	public class EquationModel : NodeDescriptor
	{
		/// <summary>
		/// The single shared descriptor, created by the static constructor. The public constructor
		/// can still make other instances.
		/// </summary>
		private static readonly EquationModel instance;

		public EquationModel ()
		{
		}

		/// <summary>
		/// Returns a new array on every call, so callers may change it without affecting other
		/// callers.
		/// </summary>
		public override IContainer[] GetPorts ()
		{
			return new IContainer[] { NameStyle.Default, ValueStyle.Default };
		}

		public override string GetName ()
		{
			return "TestBindingNode";
		}

		public override string GetFullName ()
		{
			return "Test.TestBindingNode";
		}

		public static EquationModel Instance {
			get {
				return instance;
			}
		}

		static EquationModel ()
		{
			instance = new EquationModel ();
		}
	}
}
