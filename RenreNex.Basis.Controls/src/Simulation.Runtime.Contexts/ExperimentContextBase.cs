/*
 * Pairs one experiment with the factory that made it, and inherits result-binding slots from
 * BindingOwner; its model definition comes through the factory rather than being held here.
 */
namespace Simulation.Runtime.Contexts
{
	/// <summary>
	/// The context of a model in an experiment.
	/// </summary>
	public class ExperimentContextBase : global::Simulation.Runtime.Tasks.BindingOwner
	{
		private readonly global::Simulation.Runtime.Contexts.ContextFactoryBase factory;
		private readonly global::Simulation.Runtime.Experiments.ModelExperiment experiment;

		public ExperimentContextBase(global::Simulation.Runtime.Contexts.ContextFactoryBase factory, global::Simulation.Runtime.Experiments.ModelExperiment experiment)
		{
			this.factory = factory;
			this.experiment = experiment;
		}

		public override global::Simulation.Runtime.Events.IDefinitionSource GetDefinitionSource()
		{
			// Delegating to the factory's read-only source means every context made by one factory
			// reports the same definition source.
			return this.factory.GetDefinitionSource();
		}

		/// <summary>
		/// Return the experiment.
		/// </summary>
		public global::Simulation.Runtime.Experiments.ModelExperiment G()
		{
			return this.experiment;
		}
	}
}
