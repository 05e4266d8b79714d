namespace Simulation.Runtime.Contexts
{
	/// <summary>
	/// The parent of the context factories of a model: it gives the model definition.
	/// </summary>
	public class ContextFactoryParent : global::Simulation.Runtime.Events.IDefinitionSource
	{
		private readonly global::Simulation.Runtime.Definitions.ModelDefinition definition;

		public ContextFactoryParent(global::Simulation.Runtime.Definitions.ModelDefinition definition)
		{
			this.definition = definition;
		}

		public global::Simulation.Runtime.Definitions.ModelDefinition G()
		{
			return this.definition;
		}
	}
}
