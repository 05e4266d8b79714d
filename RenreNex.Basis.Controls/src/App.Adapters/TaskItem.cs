using System;
using System.Collections;
using App.Core;

namespace App.Adapters
{
	/// <summary>
	/// Describes the task item that provides notifications when its properties are changed.
	/// </summary>
	public class TaskItem : IRecord, IComparable
	{
		/// <summary>
		/// Initializes the object.
		/// </summary>
		/// <param name="state">The state of the object.</param>
		public TaskItem(RunState state) : this(state, App.Core.Priority.High, "", "", null)
		{
		}

		/// <summary>
		/// Initializes the object.
		/// </summary>
		/// <param name="state">The state of the object.</param>
		/// <param name="level">The priority of the object.</param>
		public TaskItem(RunState state, App.Core.Priority level) : this(state, level, "", "", null)
		{
		}

		/// <summary>
		/// Initializes the object.
		/// </summary>
		/// <param name="state">The state of the object.</param>
		/// <param name="level">The priority of the object.</param>
		/// <param name="key">The key of the object.</param>
		public TaskItem(RunState state, App.Core.Priority level, IComparable key) : this(state, level, key, "", null)
		{
		}

		/// <summary>
		/// Initializes the object.
		/// </summary>
		/// <param name="state">The state of the object.</param>
		/// <param name="level">The priority of the object.</param>
		/// <param name="key">The key of the object.</param>
		/// <param name="value">The value of the object.</param>
		public TaskItem(RunState state, App.Core.Priority level, 
			IComparable key, IComparable value) : this(state, level, key, value, null)
		{
		}

		/// <summary>
		/// Initializes the object.
		/// </summary>
		/// <param name="state">The state of the object.</param>
		/// <param name="level">The priority of the object.</param>
		/// <param name="key">The key of the object.</param>
		/// <param name="value">The value of the object.</param>
		/// <param name="tag">The user data attached to the object.</param>
		public TaskItem(RunState state, App.Core.Priority level, 
			IComparable key, IComparable value, object tag)
		{
			// Each item gets its own dictionary, so entries added through GetTable are never
			// shared between items.
			_table = new System.Collections.Specialized.ListDictionary();

			_state = state;
			_level = level;
			_key = key;
			_value = value;
			_tag = tag;
		}

		private readonly IDictionary _table;
		private RunState _state;
		private App.Core.Priority _level;
		private IComparable _key;
		private IComparable _value;
		private object _tag;

		/// <summary>
		/// Gets the dictionary attached to the object.
		/// </summary>
		public IDictionary GetTable()
		{
			return _table;
		}

		#region Properties

		#region State

		/// <summary>
		/// Gets the object's state.
		/// </summary>
		public RunState GetState()
		{
			return _state;
		}

		/// <summary>
		/// Sets the object's state.
		/// </summary>
		public void SetState(RunState value)
		{
			// The event is raised only when the state really changes, so setting the same value
			// twice notifies once.
			if (_state != value)
			{
				_state = value;
				OnCategoryChanged();
			}
		}

		private event EventHandler CategoryChanged;

		/// <summary>
		/// Adds a handler of the state change notifications.
		/// </summary>
		public void AttachOnChanged(EventHandler handler)
		{
			CategoryChanged += handler;
		}

		/// <summary>
		/// Removes a handler of the state change notifications.
		/// </summary>
		public void DetachOnChanged(EventHandler handler)
		{
			CategoryChanged -= handler;
		}

		/// <summary>
		/// Called after the state has been changed.
		/// </summary>
		protected virtual void OnCategoryChanged()
		{
			if (CategoryChanged != null)
				CategoryChanged(this, EventArgs.Empty);
		}

		#endregion

		#region Level

		/// <summary>
		/// Gets the object's priority.
		/// </summary>
		public App.Core.Priority GetLevel()
		{
			return _level;
		}

		/// <summary>
		/// Sets the object's priority.
		/// </summary>
		public void SetLevel(App.Core.Priority value)
		{
			if (_level != value)
			{
				_level = value;
				OnPriorityChanged();
			}
		}

		private event EventHandler PriorityChanged;

		/// <summary>
		/// Adds a handler of the priority change notifications.
		/// </summary>
		public void AttachOnSaved(EventHandler handler)
		{
			PriorityChanged += handler;
		}

		/// <summary>
		/// Removes a handler of the priority change notifications.
		/// </summary>
		public void DetachOnSaved(EventHandler handler)
		{
			PriorityChanged -= handler;
		}

		/// <summary>
		/// Called after the priority has been changed.
		/// </summary>
		protected virtual void OnPriorityChanged()
		{
			if (PriorityChanged != null)
				PriorityChanged(this, EventArgs.Empty);
		}
		#endregion

		#region Key

		/// <summary>
		/// Gets the object's key.
		/// </summary>
		public IComparable GetKey()
		{
			return _key;
		}

		/// <summary>
		/// Sets the object's key.
		/// </summary>
		public void SetKey(IComparable value)
		{
			// Keys are compared by reference, not with Equals; an equal but distinct key object
			// still counts as a change and raises the event.
			if (_key != value)
			{
				_key = value;
				OnDescriptionChanged();
			}
		}

		private event EventHandler DescriptionChanged;

		/// <summary>
		/// Adds a handler of the key change notifications.
		/// </summary>
		public void AttachOnClosed(EventHandler handler)
		{
			DescriptionChanged += handler;
		}

		/// <summary>
		/// Removes a handler of the key change notifications.
		/// </summary>
		public void DetachOnClosed(EventHandler handler)
		{
			DescriptionChanged -= handler;
		}

		/// <summary>
		/// Called after the key has been changed.
		/// </summary>
		protected virtual void OnDescriptionChanged()
		{
			if (DescriptionChanged != null)
				DescriptionChanged(this, EventArgs.Empty);
		}

		#endregion

		#region Value

		/// <summary>
		/// Gets the object's value.
		/// </summary>
		public IComparable GetValue()
		{
			return _value;
		}

		/// <summary>
		/// Sets the object's value.
		/// </summary>
		public void SetValue(IComparable value)
		{
			// As with the key, a distinct but equal value object counts as a change.
			if (_value != value)
			{
				_value = value;
				OnTitleChanged();
			}
		}

		private event EventHandler TitleChanged;

		/// <summary>
		/// Adds a handler of the value change notifications.
		/// </summary>
		public void AttachOnOpened(EventHandler handler)
		{
			TitleChanged += handler;
		}

		/// <summary>
		/// Removes a handler of the value change notifications.
		/// </summary>
		public void DetachOnOpened(EventHandler handler)
		{
			TitleChanged -= handler;
		}

		/// <summary>
		/// Called after the value has been changed.
		/// </summary>
		protected virtual void OnTitleChanged()
		{
			if (TitleChanged != null)
				TitleChanged(this, EventArgs.Empty);
		}
		#endregion

		#region Tag

		/// <summary>
		/// Gets the user data attached to the object.
		/// </summary>
		public object GetTag()
		{
			return _tag;
		}

		/// <summary>
		/// Sets the user data attached to the object.
		/// </summary>
		public void SetTag(object value)
		{
			// Tag comparison is by reference, so boxed value types that are equal but distinct
			// always raise the event.
			if (_tag != value)
			{
				_tag = value;
				OnTagChanged();
			}
		}

		private event EventHandler TagChanged;

		/// <summary>
		/// Adds a handler of the user data change notifications.
		/// </summary>
		public void AttachOnDeleted(EventHandler handler)
		{
			TagChanged += handler;
		}

		/// <summary>
		/// Removes a handler of the user data change notifications.
		/// </summary>
		public void DetachOnDeleted(EventHandler handler)
		{
			TagChanged -= handler;
		}

		/// <summary>
		/// Called after the user data has been changed.
		/// </summary>
		protected virtual void OnTagChanged()
		{
			if (TagChanged != null)
				TagChanged(this, EventArgs.Empty);
		}
		#endregion
		#endregion

		#region IComparable Members

		/// <summary>
		/// Compares the position of the current instance with other object.
		/// </summary>
		/// <param name="other">An object to compare we with this instance.</param>
		/// <returns>A value that indicates the relative position of the objects in the sort order.</returns>
		public virtual int CompareTo(object other)
		{
			// A non-record argument throws InvalidCastException here, before any field is
			// compared.
			return CompareTo2((IRecord)other);
		}

		/// <summary>
		/// Compares the position of the current instance with other object.
		/// </summary>
		/// <param name="other">An object to compare we with this instance.</param>
		/// <returns>A value that indicates the relative position of the objects in the sort order.</returns>
		public virtual int CompareTo2(IRecord other)
		{
			// A null record sorts before every item, matching the static Compare.
			if (other == null)
				return 1;
			else
			{
				int res = 0;
				// Order is state first, then priority, then key, then value; the first non-zero
				// result wins. With equal states and priorities, keys 2 and 5 give a negative
				// result whatever the values hold.
				if ((res = (_state.CompareTo(other.GetState()))) != 0)
					return res;
				else if ((res = (_level.CompareTo(other.GetLevel()))) != 0)
					return res;
				else if ((res = (_key.CompareTo(other.GetKey()))) != 0)
					return res;
				else
				{
					// The tag takes no part in ordering, so two items differing only by tag
					// compare as equal.
					res = _value.CompareTo(other.GetValue());
					return res;
				}
			}
		}

		/// <summary>
		/// Compares the positions of two objects.
		/// </summary>
		/// <param name="p">The left object.</param>
		/// <param name="o">The right object.</param>
		/// <returns>A value that indicates the relative position of the objects in the sort order.</returns>
		public static int Compare(IRecord p, IRecord o)
		{
			// Two nulls are equal and null sorts first, so this can order lists that contain null
			// entries.
			if (p == null)
			{
				if (o != null)
					return -1;
				else
					return 0;
			}
			else if (o == null)
				return 1;
			else
				return p.CompareTo(o);
		}
		#endregion

		#region Object Methods

		/// <summary>
		/// Translates the object value into the string representation.
		/// </summary>
		/// <returns>The string value.</returns>
		public override string ToString()
		{
			// Null key or value prints as empty text, so an item with neither shows as " ()".
			return (_value != null ? _value.ToString() : "") + 
				" (" + (_key != null ? _key.ToString() : "") + ")";
		}
		#endregion
	}
}
