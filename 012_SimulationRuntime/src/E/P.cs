namespace Simulation.Runtime.Contexts
{
	/// <summary>
	/// The context of a model in an experiment.
	/// </summary>
	public class P : global::Simulation.Runtime.Tasks.BindingOwner
	{
		private readonly global::Simulation.Runtime.Contexts.Q factory;
		private readonly global::Simulation.Runtime.Experiments.E experiment;

		public P(global::Simulation.Runtime.Contexts.Q factory, global::Simulation.Runtime.Experiments.E experiment)
		{
			this.factory = factory;
			this.experiment = experiment;
		}

		public override global::Simulation.Runtime.Events.j A()
		{
			return this.factory.A();
		}

		/// <summary>
		/// Return the experiment.
		/// </summary>
		public global::Simulation.Runtime.Experiments.E G()
		{
			return this.experiment;
		}
	}
}
