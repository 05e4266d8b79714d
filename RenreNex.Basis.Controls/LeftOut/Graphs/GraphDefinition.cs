/*
 * Describes the graph component type as a singleton definition with a fixed type name, a display
 * name, and the two layer definitions it depends on: bounds first, then description.
 */
namespace Graphs
{
	public class GraphDefinition : global::Components.DefinitionBase
	{
		private GraphDefinition() : base()
		{
		}
		
		[global::System.Runtime.CompilerServices.SpecialName]
		public new static global::Graphs.GraphDefinition GetInstance() => instance;
		[global::System.Runtime.CompilerServices.SpecialName]
		public override string TypeName() => "RenreNex.Graphs.Graph";
		[global::System.Runtime.CompilerServices.SpecialName]
		public override string DisplayName() => "Chart";
		[global::System.Runtime.CompilerServices.SpecialName]
		public override global::Components.ILayerDefinition[] GetDependencies() => dependencies;
		
		/// <summary>
		/// Created once in the static constructor; the private constructor keeps it the only
		/// instance.
		/// </summary>
		private static readonly global::Graphs.GraphDefinition instance;
		private static readonly global::Components.ILayerDefinition[] dependencies;
		
		static GraphDefinition()
		{
			instance = new global::Graphs.GraphDefinition();
			dependencies = [global::Model.BoundsLayerDefinition.Instance, global::Annotations.DescriptionLayerDefinition.Instance];
		}
	}
}
