using Captions;
using Flows;
using Model;

namespace SfmElements
{
	/// <summary>
	/// Describes the reference node.
	/// </summary>
	public class ReferenceDefinition : NodeDescriptor
    {
		private static readonly ReferenceDefinition instance = new ReferenceDefinition();

		/// <summary>
		/// Order defines layer indexes: shape first, then the second component.
		/// </summary>
		private static readonly IDescribable[] components = new IDescribable[]
		{
			ShapeFactory.Instance,
			HintCaptionFactory.Instance8
		};

		private ReferenceDefinition()
		{
		}

		/// <summary>
		/// The single instance of the descriptor.
		/// </summary>
		public static ReferenceDefinition GetInstance()
		{
			// Every caller shares this one instance.
			return instance;
		}

		/// <summary>
		/// The unique node type name.
		/// </summary>
		public override string ModuleId()
		{
		    return "RenreNex.SFM.Reference";
		}

		/// <summary>
		/// The kind of node.
		/// </summary>
		public override string DisplayName()
		{
		    return "SFM Reference Name";
		}

		/// <summary>
		/// The components that make up the node.
		/// </summary>
		public override IDescribable[] Components()
		{
			return components;
		}
	}
}
