namespace Simulation.Runtime.Tasks
{
	/// <summary>
	/// Represents an owner of a result binding: a context factory or an experiment context.
	/// </summary>
	public abstract class BindingOwner
	{
		private global::Simulation.Runtime.Tasks.ResultBinding binding;

		/// <summary>
		/// Return what gives the model definition.
		/// </summary>
		public abstract global::Simulation.Runtime.Events.IDefinitionSource GetDefinitionSource();

		/// <summary>
		/// Return the binding or null.
		/// </summary>
		public global::Simulation.Runtime.Tasks.ResultBinding GetBinding()
		{
			return this.binding;
		}

		/// <summary>
		/// Replace the binding; the old one is released and the new one initialized.
		/// </summary>
		public void SetBinding(global::Simulation.Runtime.Tasks.ResultBinding value)
		{
			if (this.binding != value)
			{
				global::Simulation.Runtime.Tasks.ResultBinding old = this.binding;
				this.binding = value;
				if (old != null)
				{
					old.Unbind();
				}
				if (value != null)
				{
					value.Bind();
				}
			}
		}

		/// <summary>
		/// Initialize the owner after it is made.
		/// </summary>
		protected virtual void Initialize()
		{
		}

		internal void Open()
		{
			this.Initialize();
		}
	}
}
