namespace Simulation.Runtime.Contexts
{
	using System.Collections.Generic;

	/// <summary>
	/// Makes the experiment contexts of a model, one an experiment.
	/// </summary>
	public abstract class ContextFactoryBase : global::Simulation.Runtime.Tasks.BindingOwner
	{
		private readonly global::Simulation.Runtime.Events.IDefinitionSource source;
		private readonly Dictionary<global::Simulation.Runtime.Experiments.ModelExperiment, global::Simulation.Runtime.Contexts.ExperimentContextBase> contexts = new Dictionary<global::Simulation.Runtime.Experiments.ModelExperiment, global::Simulation.Runtime.Contexts.ExperimentContextBase>();

		protected ContextFactoryBase(global::Simulation.Runtime.Events.IDefinitionSource source)
		{
			this.source = source;
		}

		public override global::Simulation.Runtime.Events.IDefinitionSource GetDefinitionSource()
		{
			return this.source;
		}

		/// <summary>
		/// Make the context of the specified experiment.
		/// </summary>
		protected abstract global::Simulation.Runtime.Contexts.ExperimentContextBase CreateContext(global::Simulation.Runtime.Experiments.ModelExperiment experiment);

		/// <summary>
		/// Return the context of the specified experiment, made and initialized at the first call.
		/// </summary>
		public global::Simulation.Runtime.Contexts.ExperimentContextBase A(global::Simulation.Runtime.Experiments.ModelExperiment experiment)
		{
			global::Simulation.Runtime.Contexts.ExperimentContextBase context;
			lock (this.contexts)
			{
				if (this.contexts.TryGetValue(experiment, out context))
				{
					return context;
				}
				context = this.CreateContext(experiment);
				this.contexts.Add(experiment, context);
			}
			context.Open();
			return context;
		}
	}
}
