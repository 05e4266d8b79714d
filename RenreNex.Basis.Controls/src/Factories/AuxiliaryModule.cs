using App.Layout;
using Captions;
using Model;

namespace Factories
{
	/// <summary>
	/// It describes the auxiliary module and the factories it depends on.
	/// </summary>
	public class AuxiliaryModule : NodeDescriptor
	{
		private AuxiliaryModule()
		{
		}

		public override string GetModuleId()
		{
			// The module is looked up by this id, so changing it breaks references made with the
			// old value.
			return "RenreNex.SFM.Auxiliary";
		}

		public override string GetDisplayName()
		{
			return "SFM Auxiliary";
		}

		public override IDescribable[] GetDependencies()
		{
			return dependencies;
		}

		/// <summary>
		/// The instance and its dependency list are built once, when the type is first used; the
		/// constructor is private so no second instance exists.
		/// </summary>
		static AuxiliaryModule()
		{
			Instance = new AuxiliaryModule();
			dependencies = new IDescribable[] { PrimaryFlowFactory.Instance11, ImageItemFactory.Instance, DescribedItemFactory.Instance };
		}

		/// <summary>
		/// The single instance of the module.
		/// </summary>
		public static readonly AuxiliaryModule Instance;

		private static readonly IDescribable[] dependencies;
	}
}
