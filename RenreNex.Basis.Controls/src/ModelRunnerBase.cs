/// <summary>
/// Runs a model definition: it makes the factory of the model's experiment contexts when enabled.
/// </summary>
public abstract class ModelRunnerBase
{
	private readonly global::Simulation.Runtime.Definitions.ModelDefinition definition;
	private global::Simulation.Runtime.Contexts.ContextFactoryBase factory;

	protected ModelRunnerBase(global::Simulation.Runtime.Definitions.ModelDefinition definition)
	{
		this.definition = definition;
	}

	/// <summary>
	/// Make the context factory for the specified parent.
	/// </summary>
	protected abstract global::Simulation.Runtime.Contexts.ContextFactoryBase CreateFactory(global::Simulation.Runtime.Contexts.ContextFactoryParent parent);

	/// <summary>
	/// Return whether the runner can run the model.
	/// </summary>
	public virtual bool IsEnabled()
	{
		return false;
	}

	/// <summary>
	/// Return the context factory of the model, made and initialized at the first call, or null
	/// while the runner is not enabled.
	/// </summary>
	public global::Simulation.Runtime.Contexts.ContextFactoryBase A()
	{
		if (this.factory == null && this.IsEnabled())
		{
			this.factory = this.CreateFactory(new global::Simulation.Runtime.Contexts.ContextFactoryParent(this.definition));
			this.factory.Open();
		}
		return this.factory;
	}
}
