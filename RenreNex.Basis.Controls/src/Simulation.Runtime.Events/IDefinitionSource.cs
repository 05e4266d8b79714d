namespace Simulation.Runtime.Events
{
	/// <summary>
	/// Gives the model definition whose results are bound.
	/// </summary>
	public interface IDefinitionSource
	{
		global::Simulation.Runtime.Definitions.ModelDefinition G();
	}
}
