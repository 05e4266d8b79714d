/*
 * A node descriptor for module instance outputs. Its private constructor leaves the static
 * constructor to make the only instance. GetPorts returns the same static array on every call: an
 * output adapter, a value style and an arrow style.
 */
using Adapters;
using App.Selection;
using Modifications;

namespace Diagrams.Styles
{
	public class ModuleInstanceOutputInfo : NodeDescriptor
	{
		private static readonly ModuleInstanceOutputInfo instance;

		private static readonly IContainer[] ports;

		private ModuleInstanceOutputInfo ()
		{
		}

		public override string GetFullName ()
		{
			return "RenreNex.Modules.ModuleInstanceOutput";
		}

		public override string GetName ()
		{
			return "Module Instance Output";
		}

		public override IContainer[] GetPorts ()
		{
			return ports;
		}

		static ModuleInstanceOutputInfo ()
		{
			instance = new ModuleInstanceOutputInfo ();
			ports = new IContainer[] { OutputAdapter.Default, ValueStyle.Default, ArrowStyle.Default };
		}
	}
}
