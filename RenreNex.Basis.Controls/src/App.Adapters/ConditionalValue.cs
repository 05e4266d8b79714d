using System;
using System.Linq.Expressions;

using App.Core;

namespace App.Adapters
{
	/// <summary>
	/// Represents a property that is available only while a condition holds.
	/// </summary>
	public class ConditionalValue : ValueSource
	{
		// The basic property element.
		private ValueSource source;

		// The condition.
		private ObservableValueBase condition;

		// The handlers of the changed notifications.
		private event EventHandler changed;

		// The handlers of the changing notifications.
		private event EventHandler changing;

		/// <summary>
		/// Creates a new property with the specified elements.
		/// </summary>
		/// <param name="o">The basic property element.</param>
		/// <param name="i">The condition.</param>
		public ConditionalValue(ValueSource o, ObservableValueBase i)
		{
			source = o;
			condition = i;
		} // ConditionalValue

		/// <summary>
		/// Adds a handler that is invoked if the property value changes.
		/// </summary>
		/// <param name="value">The event handler.</param>
		public override void AddChangedHandler(EventHandler value)
		{
			if (changed == null)
			{
				// Both inputs feed Changed, so both are hooked on the first handler only and
				// unhooked when the last leaves; new delegates over the same method compare equal
				// on removal.
				condition.AddChangedHandler(new EventHandler(ConditionChanged));
				source.AddChangedHandler(new EventHandler(SourceChanged));
			}
			changed += value;
		} // AddChangedHandler

		/// <summary>
		/// Removes a handler that is invoked if the property value changes.
		/// </summary>
		/// <param name="value">The event handler.</param>
		public override void RemoveChangedHandler(EventHandler value)
		{
			changed -= value;
			if (changed == null)
			{
				condition.RemoveChangedHandler(new EventHandler(ConditionChanged));
				source.RemoveChangedHandler(new EventHandler(SourceChanged));
			}
		} // RemoveChangedHandler

		/// <summary>
		/// Adds a handler that is invoked if the property value is changing.
		/// </summary>
		/// <param name="value">The event handler.</param>
		public override void AddChangingHandler(EventHandler value)
		{
			if (changing == null)
			{
				// Only the source can change the value itself, so only the source feeds Changing.
				source.AddChangingHandler(new EventHandler(SourceChanging));
			}
			changing += value;
		} // AddChangingHandler

		/// <summary>
		/// Removes a handler that is invoked if the property value is changing.
		/// </summary>
		/// <param name="value">The event handler.</param>
		public override void RemoveChangingHandler(EventHandler value)
		{
			changing -= value;
			if (changing == null)
			{
				source.RemoveChangingHandler(new EventHandler(SourceChanging));
			}
		} // RemoveChangingHandler

		/// <summary>
		/// Checks whether the property has a value.
		/// </summary>
		/// <returns>True if the condition holds and the property has a value, otherwise is false.</returns>
		public override bool HasValue()
		{
			return condition.HasValue() && source.HasValue();
		} // HasValue

		/// <summary>
		/// Gets a property value.
		/// </summary>
		/// <returns>A property value.</returns>
		public override object GetValue()
		{
			if (!condition.HasValue())
			{
				// While the condition is false, the value reads as null whatever the source holds.
				return null;
			}
			return source.GetValue();
		} // GetValue

		/// <summary>
		/// Sets a property value
		/// </summary>
		/// <param name="value">A new property value.</param>
		public override void SetValue(object value)
		{
			// Writes made while the condition is false are dropped without any notice.
			if (condition.HasValue())
			{
				source.SetValue(value);
			}
		} // SetValue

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

		/// <summary>
		/// Raises the changing event.
		/// </summary>
		/// <param name="e">An event argument.</param>
		protected virtual void OnChanging(EventArgs e)
		{
			if (changing != null)
			{
				changing(this, e);
			}
		} // OnChanging

		/// <summary>
		/// Processes the event if the condition has changed.
		/// </summary>
		/// <param name="sender">Unused.</param>
		/// <param name="e">An event argument.</param>
		private void ConditionChanged(object sender, EventArgs e)
		{
			// A flip of the condition changes availability only if the source has a value;
			// otherwise HasValue stays false either way, so no event is raised.
			if (source.HasValue())
			{
				OnChanged(e);
			}
		} // ConditionChanged

		/// <summary>
		/// Processes the event if the basic property has changed.
		/// </summary>
		/// <param name="sender">Unused.</param>
		/// <param name="e">An event argument.</param>
		private void SourceChanged(object sender, EventArgs e)
		{
			// Changes in source availability are hidden while the condition is false.
			if (condition.HasValue())
			{
				OnChanged(e);
			}
		} // SourceChanged

		/// <summary>
		/// Processes the event if the basic property is changing.
		/// </summary>
		/// <param name="sender">Unused.</param>
		/// <param name="e">An event argument.</param>
		private void SourceChanging(object sender, EventArgs e)
		{
			// Value changes are hidden while the condition is false, matching GetValue returning
			// null.
			if (condition.HasValue())
			{
				OnChanging(e);
			}
		} // SourceChanging
	} // ConditionalValue
} // App.Adapters
