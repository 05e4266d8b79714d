using System;
using System.Diagnostics;
using System.Reflection;

namespace App.Core
{
	/// <summary>
	/// Represents a model property that raises an event when changed.
	/// </summary>
	public class PropertyNotifier
	{
		private PropertyInfo property;
		private EventInfo notifier;

		/// <summary>
		/// Creates a new property.
		/// </summary>
		/// <param name="type">A information about the model type.</param>
		/// <param name="property">The name of the member property.</param>
		/// <param name="notifier">The name of the member to notify about changing the property.</param>
		public PropertyNotifier(Type type, string property, string notifier)
		{
			// GetProperty and GetEvent search public members only and return null for an unknown
			// name; the assertions report that here rather than at first use.
			this.property = type.GetProperty(property);
			this.notifier = type.GetEvent(notifier);
			Trace.Assert(this.property != null, "property != null");
			Trace.Assert(this.notifier != null, "notifier != null");
		} // PropertyNotifier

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
		public bool ReadValue(object model)
		{
			// The property must be a bool: any other type fails this cast, and a null value throws
			// NullReferenceException on unboxing.
			return (bool)property.GetValue(model, null);
		} // ReadValue
	} // PropertyNotifier
} // App.Core
