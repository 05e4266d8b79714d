using System;

using App.Core;
using Core;

namespace Nodes
{
	/// <summary>
	/// Provides a property of an object that always has a value.
	/// </summary>
	public class ObjectPropertyValue : ValueSource
	{
		// An object to read and write the specified property.
		private object target;

		// A wrapper over the property.
		private PropertyAccessor accessor;

		// The handlers of the changing notifications.
		private event EventHandler changing;

		/// <summary>
		/// Creates a new property.
		/// </summary>
		/// <param name="target">An object to read and write the specified property.</param>
		/// <param name="accessor">A wrapper over the property.</param>
		public ObjectPropertyValue(object target, PropertyAccessor accessor)
		{
			this.target = target;
			this.accessor = accessor;
		} // ObjectPropertyValue

		/// <summary>
		/// Checks if the specified property has a value.
		/// </summary>
		/// <returns>Always true.</returns>
		public override bool HasValue()
		{
			// The wrapped property always exists, so availability never changes, which is why
			// Changed handlers are ignored below.
			return true;
		} // HasValue

		/// <summary>
		/// Gets a value of the specified property.
		/// </summary>
		/// <returns>The value of the specified property.</returns>
		public override object GetValue()
		{
			// May return null even though HasValue reports true.
			return accessor.ReadValue(target);
		} // GetValue

		/// <summary>
		/// Sets a new value of the specified property.
		/// </summary>
		/// <param name="value">The value of the specified property.</param>
		public override void SetValue(object value)
		{
			accessor.WriteValue(target, value);
		} // SetValue

		/// <summary>
		/// Ignores the handler, since the property never stops having a value.
		/// </summary>
		/// <param name="value">The event handler.</param>
		public override void AddChangedHandler(EventHandler value)
		{
		} // AddChangedHandler

		/// <summary>
		/// Ignores the handler, since the property never stops having a value.
		/// </summary>
		/// <param name="value">The event handler.</param>
		public override void RemoveChangedHandler(EventHandler value)
		{
		} // RemoveChangedHandler

		/// <summary>
		/// Adds a handler that is invoked if the value of the specified property changes.
		/// </summary>
		/// <param name="value">The event handler.</param>
		public override void AddChangingHandler(EventHandler value)
		{
			if (changing == null)
			{
				// The model's change event is hooked on the first Changing handler, since a change
				// here is a new value rather than a change of availability.
				accessor.AddChangeHandler(target, new EventHandler(PropertyChanged));
			}
			changing += value;
		} // AddChangingHandler

		/// <summary>
		/// Removes a handler that is invoked if the value of the specified property changes.
		/// </summary>
		/// <param name="value">The event handler.</param>
		public override void RemoveChangingHandler(EventHandler value)
		{
			changing -= value;
			if (changing == null)
			{
				// A new delegate over the same target and method compares equal, so this removes
				// the one added above.
				accessor.RemoveChangeHandler(target, new EventHandler(PropertyChanged));
			}
		} // RemoveChangingHandler

		/// <summary>
		/// Raises the changing event.
		/// </summary>
		/// <param name="e">An event argument.</param>
		protected virtual void OnChanged(EventArgs e)
		{
			// This raises the Changing handlers; no Changed list exists here.
			if (changing != null)
			{
				changing(this, e);
			}
		} // OnChanged

		/// <summary>
		/// Processes the notification of the specified property.
		/// </summary>
		/// <param name="sender">Unused.</param>
		/// <param name="e">An event argument.</param>
		private void PropertyChanged(object sender, EventArgs e)
		{
			OnChanged(e);
		} // PropertyChanged
	} // ObjectPropertyValue
} // Nodes
