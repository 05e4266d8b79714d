using App.Layout;
using Captions;
using Model;

namespace SfmElements
{
	/// <summary>
	/// Describes the reflection node.
	/// </summary>
	public class ReflectionDefinition : NodeDescriptor
    {
		/// <summary>
		/// Order defines layer indexes 0, 1 and 2 read by ReflectionNode.
		/// </summary>
		private static readonly IDescribable[] components = new IDescribable[]
		{
			ShuntLayerFactory.Instance9,
			ImageItemFactory.Instance,
			DescribedItemFactory.Instance
		};

		private ReflectionDefinition()
		{
		}

		/// <summary>
		/// The unique node type name.
		/// </summary>
		public override string ModuleId()
		{
		    return "RenreNex.SFM.Reflection";
		}

		/// <summary>
		/// The kind of node.
		/// </summary>
		public override string DisplayName()
		{
		    return "SFM Reference";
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
		static public readonly ReflectionDefinition Instance = new ReflectionDefinition();
	}
}
