using System;
using App;
using Collections;
using Domain;
using Diagrams.Parameters;
using App.Diagrams.Descriptors;

namespace Adapters
{
	/// <summary>
	/// A custom element of the diagram connected with the diagram model element.
	/// </summary>
	public abstract class AdapterBase: ParameterElement, IBindingHost, EquationContainer
	{
		/// <summary>
		/// The model element.
		/// </summary>
		protected readonly EquationModel notifier;
		
		/// <summary>
		/// Creates an element connected with the specified model element.
		/// </summary>
		public AdapterBase(EquationModel model)
		{
			// The model element is fixed for the adapter's lifetime; subscriptions are tied to
			// host attachment.
			notifier = model;
		}
		
		/// <summary>
		/// Return the binding source.
		/// </summary>
		public IBindingSource GetBindingSource()
		{
			return notifier;
		}
		
		/// <summary>
		/// Returns the model element.
		/// </summary>
		public EquationModel GetNotifier()
		{
			return notifier;
		}
		
		/// <summary>
		/// Subscribes to the events if any.
		/// </summary>
		protected override void OnAttached(EventArgs e)
		{
			base.OnAttached(e);

			// Subscriptions are made only with a host, so detached adapters do not receive model
			// changes.
			if (((PanelItem)this).Host() != null) 
			{
				notifier.AddChanged(new EventHandler(this.OnModelChanged));
				notifier.AddNameChanged(new EventHandler(this.OnModelNameChanged));
				notifier.AddStateChanged(new EventHandler(this.OnModelStateChanged));
				notifier.AddDescriptionChanged(new EventHandler(this.OnModelDescriptionChanged));
			}
		}

		/// <summary>
		/// Unsubscribes from the events if any.
		/// </summary>
		protected override void OnDetached(EventArgs e)
		{
			base.OnDetached(e);

			if (((PanelItem)this).Host() != null) 
			{
				// Removal works with new delegate instances because delegates to the same method
				// on the same target compare equal.
				notifier.RemoveChanged(new EventHandler(this.OnModelChanged));
				notifier.RemoveNameChanged(new EventHandler(this.OnModelNameChanged));
				notifier.RemoveStateChanged(new EventHandler(this.OnModelStateChanged));
				notifier.RemoveDescriptionChanged(new EventHandler(this.OnModelDescriptionChanged));
				this.Refresh();
			}
		}

		/// <summary>
		/// Handles the event.
		/// </summary>
		private void OnModelDescriptionChanged(object sender, EventArgs e)
		{
			this.Refresh();                                                         
		}
		
		/// <summary>
		/// Handles the event.
		/// </summary>
		private void OnModelChanged(object sender, EventArgs e)
		{
			// A model change is reported through the selection-changed event as well as refreshing
			// the display.
			this.OnSelectionChanged(e);
			this.Refresh();
		}

		/// <summary>
		/// Handles the event.
		/// </summary>
		private void OnModelNameChanged(object sender, EventArgs e)
		{
			this.Refresh();
		}

		/// <summary>
		/// Handles the event.
		/// </summary>
		private void OnModelStateChanged(object sender, EventArgs e)
		{
			// A state change only raises the selection-changed event, with no refresh.
			this.OnSelectionChanged(e);
		}

		/// <summary>
		/// Return name.
		/// </summary>
		protected override string BindingName()
		{
			return UI.GetStringName(notifier);
		}

		/// <summary>
		/// Returns the binding path.
		/// </summary>
		protected override string BindingPath()
		{
			return UI.GetStringDescription(notifier);
		}		
	}
}
