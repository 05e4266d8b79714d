/*
 * A node descriptor for module instances. Its private constructor leaves the static constructor to
 * make the only instance. Its ports are one shared array holding an input adapter, a value style
 * and an arrow style.
 */
using Adapters;
using App.Selection;
using Modifications;

namespace Diagrams.Styles
{
	public class ModuleInstanceInfo : NodeDescriptor
	{
		private static readonly ModuleInstanceInfo instance;

		private static readonly IContainer[] ports;

		private ModuleInstanceInfo ()
		{
		}

		public override string GetFullName ()
		{
			return "RenreNex.Modules.ModuleInstance";
		}

		public override string GetName ()
		{
			return "Module Instance";
		}

		public override IContainer[] GetPorts ()
		{
			return ports;
		}

		static ModuleInstanceInfo ()
		{
			instance = new ModuleInstanceInfo ();
			ports = new IContainer[] { InputAdapter.Default, ValueStyle.Default, ArrowStyle.Default };
		}
	}
}
