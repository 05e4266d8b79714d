using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Collections;

using App.Core;
using Core;

namespace App.Adapters
{
	/// <summary>
	/// Provides property that can take a common value for a few elements.
	/// </summary>
	public class CommonValueSource : ValueSource
	{
		/// <summary>
		/// A collection of elements.
		/// </summary>
		private ICollectionView properties;

		// It holds an element if there are problems with its value.
		private ValueSource mismatched;

		// A value that belongs to all elements.
		private object commonValue;

		// A flag to indicate whether the property value was synchronized.
		private bool synchronized;

		// A flag to indicate whether some element has a value.
		private bool valid;

		// The handlers of the changed notifications.
		private EventHandler changed;

		// The handlers of the changing notifications.
		private EventHandler changing;

		/// <summary>
		/// Sets elements of the property.
		/// </summary>
		/// <param name="value">A collection of elements.</param>
		public void Set(ICollectionView value)
		{
			// Only one collection at a time, so Release must run before Set is called again.
			// Current elements are replayed through PropertiesAdded, which has no effect until a
			// value has been computed.
			Trace.Assert(properties == null, "this.properties == null");
			value.AttachOnInsert(PropertyAdded);
			value.AttachOnUpdate(PropertyRemoved);
			value.AttachOnDelete(PropertiesAdded);
			value.AttachOnCommit(PropertiesRemoved);
			value.AttachOnExpire(PropertyContentChanged);
			value.AttachOnRefresh(PropertyChanging);
			properties = value;
			PropertiesAdded(value);
		} // Set

		/// <summary>
		/// Releases elements of the property.
		/// </summary>
		public void Release()
		{
			Trace.Assert(properties != null, "this.properties != null");
			properties.DetachOnInsert(PropertyAdded);
			properties.DetachOnUpdate(PropertyRemoved);
			properties.DetachOnDelete(PropertiesAdded);
			properties.DetachOnCommit(PropertiesRemoved);
			properties.DetachOnExpire(PropertyContentChanged);
			properties.DetachOnRefresh(PropertyChanging);
			ICollectionView col = properties;
			// Cleared before the replay, so PropertiesRemoved drops mismatched and Sync finds no
			// element still holding the common value.
			properties = null;
			PropertiesRemoved(col);
		} // Release

		/// <summary>
		/// Checks whether the property has a value.
		/// </summary>
		/// <returns>True if the property has a value, otherwise is false.</returns>
		public override bool HasValue()
		{
			// Computed lazily and cached; any handler that clears synchronized forces a fresh scan
			// on the next read.
			if (!synchronized)
			{
				valid = GetValid();
				commonValue = valid ? Synchronize() : null;
				synchronized = true;
			}
			return valid;
		} // HasValue

		/// <summary>
		/// Gets a shared property value of all elements.
		/// </summary>
		/// <returns>A property value.</returns>
		public override object GetValue()
		{
			if (!synchronized)
			{
				valid = GetValid();
				commonValue = valid ? Synchronize() : null;
				synchronized = true;
			}
			return commonValue;
		} // GetValue

		/// <summary>
		/// Sets a property value of all elements.
		/// </summary>
		/// <param name="value">A new property value.</param>
		public override void SetValue(object value)
		{
			ApplyValue(value);
		} // SetValue

		/// <summary>
		/// Checks whether some element has a value.
		/// </summary>
		/// <returns>True if some element has a value, otherwise is false.</returns>
		private bool GetValid()
		{
			if (properties != null)
			{
				foreach (ValueSource current in properties)
				{
					if (current != null && current.HasValue())
					{
						return true;
					}
				}
			}
			return false;
		} // GetValid

		/// <summary>
		/// Synchronizes a property value (of the all elements).
		/// </summary>
		/// <returns>A property value.</returns>
		private object Synchronize()
		{
			if (properties != null)
			{
				// The scan starts from the element that disagreed last time. Example: values 3, 3,
				// 5 give null and remember the 5 element; the next scan starts at 5 and stops at
				// the first 3.
				object obj = null;
				if (mismatched != null)
				{
					obj = mismatched.GetValue();
					mismatched = null;
				}
				foreach (ValueSource current in properties)
				{
					if (current != null && current.HasValue())
					{
						if (obj == null)
						{
							obj = current.GetValue();
						}
						else if (!object.Equals(obj, current.GetValue()))
						{
							mismatched = current;
							return null;
						}
					}
				}
				return obj;
			}
			else
			{
				return null;
			}
		} // Synchronize

		/// <summary>
		/// Sets a shared value (for all elements).
		/// </summary>
		/// <param name="value">A new property value.</param>
		private void ApplyValue(object value)
		{
			// Null cannot be written, since a null common value means no value or mixed values.
			Trace.Assert(value != null, "value != null");
			if (properties != null)
			{
				if (!synchronized || !object.Equals(commonValue, value))
				{
					// Changing is raised when a valid value already existed, Changed when the
					// value only now becomes available: Changed reports availability, Changing a
					// new value.
					bool flag = synchronized && valid;
					commonValue = value;
					mismatched = null;
					valid = false;
					// While this is false, notifications raised by each element's SetValue pass
					// through the handlers below without touching the cache.
					synchronized = false;
					foreach (ValueSource z in properties)
					{
						if (z != null && z.HasValue())
						{
							valid = true;
							z.SetValue(commonValue);
						}
					}
					commonValue = (valid ? commonValue : null);
					synchronized = true;
					if (flag)
					{
						OnChanging(EventArgs.Empty);
					}
					else
					{
						OnChanged(EventArgs.Empty);
					}
				}
			}
		} // ApplyValue

		/// <summary>
		/// Adds a handler that is invoked if the property value was changed.
		/// </summary>
		/// <param name="value">An event handler.</param>
		public override void AddChangedHandler(EventHandler value)
		{
			EventHandler expected;
			EventHandler current = changed;
			// Lock-free add: if another thread replaced the delegate between the read and the
			// swap, the loop retries with the newer list.
			do
			{
				expected = current;
				EventHandler eventHandler = (EventHandler)Delegate.Combine(expected, value);
				current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref changed, eventHandler, expected);
			} while (current != (object)expected);
		} // AddChangedHandler

		/// <summary>
		/// Removes a handler that is invoked if the property value was changed.
		/// </summary>
		/// <param name="value">An event handler.</param>
		public override void RemoveChangedHandler(EventHandler value)
		{
			EventHandler expected;
			EventHandler current = changed;
			do
			{
				expected = current;
				EventHandler eventHandler = (EventHandler)Delegate.Remove(expected, value);
				current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref changed, eventHandler, expected);
			} while (current != (object)expected);
		} // RemoveChangedHandler

		/// <summary>
		/// Adds a handler that is invoked if the property value is changing.
		/// </summary>
		/// <param name="value">An event handler.</param>
		public override void AddChangingHandler(EventHandler value)
		{
			EventHandler expected;
			EventHandler current = changing;
			do
			{
				expected = current;
				EventHandler eventHandler = (EventHandler)Delegate.Combine(expected, value);
				current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref changing, eventHandler, expected);
			} while (current != (object)expected);
		} // AddChangingHandler

		/// <summary>
		/// Removes a handler that is invoked if the property value is changing.
		/// </summary>
		/// <param name="value">An event handler.</param>
		public override void RemoveChangingHandler(EventHandler value)
		{
			EventHandler expected;
			EventHandler current = changing;
			do
			{
				expected = current;
				EventHandler eventHandler = (EventHandler)Delegate.Remove(expected, value);
				current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref changing, eventHandler, expected);
			} while (current != (object)expected);
		} // RemoveChangingHandler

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

		// A common method to process changes of an element.
		private void PropertyContentChanged(ValueSource o)
		{
			if (o == mismatched)
			{
				// A mismatched element that has lost its value no longer proves a mix, so it is
				// forgotten.
				mismatched = (mismatched.HasValue() ? mismatched : null);
			}
			if (synchronized)
			{
				if (o.HasValue())
				{
					OtherPropertyChanged(o);
					return;
				}
				// The element lost its value; Sync checks whether any other element still holds
				// the common value.
				Sync();
			}
		} // PropertyContentChanged

		// A common method to process a changing element.
		private void PropertyChanging(ValueSource o)
		{
			if (synchronized && o.HasValue())
			{
				OtherPropertyChange(o);
			}
		} // PropertyChanging

		/// <summary>
		/// Checks whether some element has the specified value.
		/// </summary>
		/// <param name="o">A value.</param>
		/// <returns>True if some element has the value, otherwise is false.</returns>
		private bool OtherPropertyValue(object o)
		{
			if (properties != null)
			{
				foreach (ValueSource z in properties)
				{
					if (z != null && z.HasValue() && object.Equals(o, z.GetValue()))
					{
						return true;
					}
				}
			}
			return false;
		} // OtherPropertyValue

		/// <summary>
		/// Resets the synchronization when an element is changing.
		/// </summary>
		/// <param name="o">An element.</param>
		private void OtherPropertyChange(ValueSource o)
		{
			// While one value is known, only a differing element breaks it. With no common value,
			// any change might make the elements agree, so the cache is rebuilt on the next read.
			if (commonValue != null)
			{
				if (!object.Equals(commonValue, o.GetValue()))
				{
					commonValue = null;
					mismatched = o;
					synchronized = false;
					OnChanging(EventArgs.Empty);
					return;
				}
			}
			else
			{
				synchronized = false;
				OnChanging(EventArgs.Empty);
			}
		} // OtherPropertyChange

		/// <summary>
		/// Updates the common value after an element has changed.
		/// </summary>
		/// <param name="o">An element.</param>
		/// <returns>True if the common value has changed, otherwise is false.</returns>
		private bool OtherPropertyChanged(ValueSource o)
		{
			if (commonValue != null)
			{
				if (!object.Equals(commonValue, o.GetValue()))
				{
					commonValue = null;
					mismatched = o;
					// The element may have been the only one holding the common value, so the
					// elements may still agree and the cache is rebuilt on the next read.
					synchronized = false;
					OnChanging(EventArgs.Empty);
					return true;
				}
			}
			else if (!valid)
			{
				// No element had a value before, so this is the first one. With a mix already
				// present, one more element cannot resolve it and nothing happens.
				synchronized = false;
				OnChanged(EventArgs.Empty);
				return true;
			}
			return false;
		} // OtherPropertyChanged

		// Synchronizes the property value for all elements.
		private void Sync()
		{
			if (synchronized)
			{
				if (commonValue != null)
				{
					// Example: common value 3, and the last element holding 3 was removed. In the
					// mixed case, removing the 5 from 3 and 5 may leave one value, so a rescan is
					// forced.
					if (!OtherPropertyValue(commonValue))
					{
						commonValue = null;
						valid = false;
						synchronized = false;
						OnChanged(EventArgs.Empty);
						return;
					}
				}
				else if (valid)
				{
					synchronized = false;
					OnChanged(EventArgs.Empty);
				}
			}
		} // Sync

		// Processes an element that was added.
		private void PropertyAdded(ValueSource o)
		{
			if (synchronized && o != null && o.HasValue())
			{
				OtherPropertyChanged(o);
			}
		} // PropertyAdded

		// Processes an element that was removed.
		private void PropertyRemoved(ValueSource o)
		{
			if (mismatched == o)
			{
				mismatched = null;
			}
			if (synchronized)
			{
				Sync();
			}
		} // PropertyRemoved

		/// <summary>
		/// Processes elements that were added.
		/// </summary>
		/// <param name="collection">A collection of properties.</param>
		private void PropertiesAdded(IEnumerable collection)
		{
			if (synchronized)
			{
				foreach (ValueSource current in collection)
				{
					// Stops at the first element that changes the state; later ones cannot change
					// a known mix, and a forced rescan already covers them.
					if (current != null && current.HasValue() && OtherPropertyChanged(current))
					{
						return;
					}
				}
			}
		} // PropertiesAdded

		/// <summary>
		/// Processes elements that were removed.
		/// </summary>
		/// <param name="collection">A collection of properties.</param>
		private void PropertiesRemoved(IEnumerable collection)
		{
			if (mismatched != null)
			{
				// The remembered element is kept only while it is still in the collection; with no
				// collection it is always dropped.
				mismatched = (properties != null && properties.Contains(mismatched) ? mismatched : null);
			}
			if (synchronized)
			{
				Sync();
			}
		} // PropertiesRemoved
	} // CommonValueSource
} // App.Adapters
