using System;
using System.Diagnostics;
using System.Reflection;

namespace Core
{
	/// <summary>
	/// Represents a model property that raises an event when changed.
	/// </summary>
	public class PropertyAccessor
	{
		private PropertyInfo property;
		private EventInfo notifier;

		/// <summary>
		/// Creates a new property with the "Changed" notification.
		/// </summary>
		/// <param name="type">A information about the model type.</param>
		/// <param name="property">The name of the member property.</param>
		public PropertyAccessor(Type type, string property)
		{
			// Only public members are found; a missing one yields null, which the assertions below
			// report.
			this.property = type.GetProperty(property);
			// The two-argument form expects an event named after the property plus "Changed", e.g.
			// property "Width" needs a "WidthChanged" event.
			this.notifier = type.GetEvent(property + "Changed");
			Trace.Assert(this.property != null, "property != null");
			Trace.Assert(this.notifier != null, "notifier != null");
		} // PropertyAccessor

		/// <summary>
		/// Creates a new property with an event notification.
		/// </summary>
		/// <param name="type">A information about the model type.</param>
		/// <param name="property">The name of the member property.</param>
		/// <param name="notifier">The name of the member to notify about changing the property.</param>
		public PropertyAccessor(Type type, string property, string notifier)
		{
			this.property = type.GetProperty(property);
			this.notifier = type.GetEvent(notifier);
			Trace.Assert(this.property != null, "property != null");
			Trace.Assert(this.notifier != null, "notifier != null");
		} // PropertyAccessor

		/// <summary>
		/// Adds the specified event handler.
		/// </summary>
		/// <param name="model">A model containing the property.</param>
		/// <param name="eh">The notifier event handler.</param>
		public void AddChangeHandler(object model, EventHandler eh)
		{
			notifier.AddEventHandler(model, eh);
		} // AddChangeHandler

		/// <summary>
		/// Removes the specified event handler.
		/// </summary>
		/// <param name="model">A model containing the property.</param>
		/// <param name="eh">The notifier event handler.</param>
		public void RemoveChangeHandler(object model, EventHandler eh)
		{
			notifier.RemoveEventHandler(model, eh);
		} // RemoveChangeHandler

		/// <summary>
		/// Gets a value of the model property.
		/// </summary>
		/// <param name="model">A model containing the property.</param>
		/// <returns>The value of the property.</returns>
		public object ReadValue(object model)
		{
			// Returns the boxed value as it is; unlike PropertyNotifier.ReadValue, no particular
			// type is required.
			return property.GetValue(model, null);
		} // ReadValue

		/// <summary>
		/// Sets a value for the property of the model.
		/// </summary>
		/// <param name="model">A model containing the property.</param>
		/// <param name="value">The value of the property.</param>
		public void WriteValue(object model, object value)
		{
			// The property needs a public setter and a value of a compatible type;
			// PropertyInfo.SetValue throws ArgumentException otherwise.
			property.SetValue(model, value, null);
		} // WriteValue
	} // PropertyAccessor
} // Core
