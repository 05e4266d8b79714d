namespace Simulation.Runtime.Contexts
{
	/// <summary>
	/// The parent of the context factories of a model: it gives the model definition.
	/// </summary>
	public class F : global::Simulation.Runtime.Events.j
	{
		private readonly global::e.P definition;

		public F(global::e.P definition)
		{
			this.definition = definition;
		}

		public global::e.P G()
		{
			return this.definition;
		}
	}
}
