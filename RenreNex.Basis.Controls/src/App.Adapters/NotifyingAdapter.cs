using System;

using App.Core;

namespace App.Adapters
{
	/// <summary>
	/// Represents a boolean model property as an observable value.
	/// </summary>
	public class NotifyingAdapter : ObservableValueBase
	{
		// A model containing the property.
		private object model;

		// A wrapper over the property.
		private PropertyNotifier notifier;

		// The handlers that are invoked if the property has changed.
		private event EventHandler changed;

		/// <summary>
		/// Creates a new observable value.
		/// </summary>
		/// <param name="model">A model containing the property.</param>
		/// <param name="notifier">A wrapper over the property.</param>
		public NotifyingAdapter(object model, PropertyNotifier notifier)
		{
			this.model = model;
			this.notifier = notifier;
		} // NotifyingAdapter

		/// <summary>
		/// Gets the value of the property.
		/// </summary>
		/// <returns>The value of the property.</returns>
		public override bool HasValue()
		{
			// The bool property itself is the value; there is no separate unset state.
			return notifier.ReadValue(model);
		} // HasValue

		/// <summary>
		/// Adds the specified event handler.
		/// </summary>
		/// <param name="value">An event handler.</param>
		public override void AddChangedHandler(EventHandler value)
		{
			// The model event is hooked only when the first handler arrives; later handlers just
			// join the local list.
			if (changed == null)
			{
				notifier.AddChangeHandler(model, new EventHandler(this.PropertyChanged));
			}
			changed += value;
		} // AddChangedHandler

		/// <summary>
		/// Removes the specified event handler.
		/// </summary>
		/// <param name="value">An event handler.</param>
		public override void RemoveChangedHandler(EventHandler value)
		{
			changed -= value;
			// Unhooks from the model once the last handler is gone. A new delegate over the same
			// target and method compares equal, so it removes the one added earlier.
			if (changed == null)
			{
				notifier.RemoveChangeHandler(model, new EventHandler(this.PropertyChanged));
			}
		} // RemoveChangedHandler

		/// <summary>
		/// Raises the changed event.
		/// </summary>
		/// <param name="e">An event argument.</param>
		protected virtual void OnChanged(EventArgs e)
		{
			if (changed != null)
			{
				changed(this, e);
			}
		} // OnChanged

		// Processes the notification of the property.
		private void PropertyChanged(object sender, EventArgs e)
		{
			this.OnChanged(e);
		} // PropertyChanged
	} // NotifyingAdapter
} // App.Adapters
