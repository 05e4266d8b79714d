using App.Layout;
using Captions;
using Model;

namespace SfmElements
{
	/// <summary>
	/// Describes the rate node.
	/// </summary>
	public class RateDefinition : NodeDescriptor
    {
		/// <summary>
		/// Component order fixes layer indexes read by position elsewhere.
		/// </summary>
		private static readonly IDescribable[] components = new IDescribable[]
		{
			GatedLayerFactory.Instance7,
			ImageItemFactory.Instance,
			DescribedItemFactory.Instance
		};

		private RateDefinition()
		{
		}

		/// <summary>
		/// The unique node type name.
		/// </summary>
		public override string ModuleId()
		{
		    return "RenreNex.SFM.Rate";
		}

		/// <summary>
		/// The kind of node.
		/// </summary>
		public override string DisplayName()
		{
		    return "SFM Valve";
		}

		/// <summary>
		/// The components that make up the node.
		/// </summary>
		public override IDescribable[] Components()
		{
			return components;
		}

		/// <summary>
		/// Single shared descriptor; the private constructor prevents other instances.
		/// </summary>
		static public readonly RateDefinition Instance = new RateDefinition();
	}
}
