/*
 * Keeps an ordered list of Avalonia controls with no duplicates and lets one of them be marked
 * active, which disables every other member while it is set. Adding, replacing and removing all go
 * through OnItemAdded and OnItemRemoved. These set IsEnabled, hook or unhook the Closed event of
 * windows so that a closed window drops out of the list, and raise ItemAdded or ItemRemoved.
 * Changing ActiveControl raises Changed before the switch, then re-enables or disables all members
 * and raises Refreshed.
 */
using System;
using System.Collections;

using Avalonia.Controls;

namespace App
{
	public class Defaults
	{
		public static int DefaultLimit
		{
			get
			{
				return 13;
			}
		}
	}

	public class ControlEventArgs : EventArgs
	{
		private Control control;

		public Control Control
		{
			get
			{
				return control;
			}
		}

		public ControlEventArgs(Control control)
		{
			this.control = control;
		}
	}

	public class ControlCollection : ICollection
	{
		public bool IsSynchronized
		{
			get
			{
				return items.IsSynchronized;
			}
		}

		public object SyncRoot
		{
			get
			{
				return items.SyncRoot;
			}
		}

		public int Count
		{
			get
			{
				return items.Count;
			}
		}

		public bool Contains(Control control)
		{
			return items.Contains(control);
		}

		public int IndexOf(Control control)
		{
			return items.IndexOf(control);
		}

		public Control this[int index]
		{
			get
			{
				return (Control) items[index];
			}
			set
			{
				Control oldControl = (Control) items[index];
				// Assigning the control already at this index does nothing; otherwise the old
				// control is re-enabled and unhooked before the new one is added.
				if (oldControl != value)
				{
					items[index] = value;
					OnItemRemoved(oldControl);
					OnItemAdded(value);
				}
			}
		}

		public int Add(Control control)
		{
			// A control already in the list is not added again: its existing index is returned and
			// no ItemAdded event fires.
			int index = items.IndexOf(control);
			if (index < 0)
			{
				index = items.Add(control);
				OnItemAdded(control);
			}
			return index;
		}

		public void Remove(Control control)
		{
			int index = items.IndexOf(control);
			if (index >= 0)
			{
				items.RemoveAt(index);
				OnItemRemoved(control);
				// Clearing the active control re-enables every remaining member through
				// OnRefreshed.
				if (activeControl == control)
				{
					ActiveControl = null;
				}
			}
		}

		public void Clear()
		{
			for (int index = items.Count - 1; index >= 0; index--)
			{
				// An ItemRemoved handler may remove further items and shrink the list below the
				// current index, so such indices are skipped.
				if (index < items.Count)
				{
					Control control = (Control) items[index];
					items.RemoveAt(index);
					OnItemRemoved(control);
				}
			}
		}

		public void CopyTo(Array array, int index)
		{
			items.CopyTo(array, index);
		}

		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}

		protected virtual void OnItemAdded(Control control)
		{
			Window window = control as Window;
			if (window != null)
			{
				window.Closed += new EventHandler(OnWindowClosed);
			}
			// Example: if B is active, an added C starts disabled; with no active control it stays
			// enabled.
			control.IsEnabled = activeControl == null || activeControl == control;
			if (ItemAdded != null)
            {
				ItemAdded(this, new ControlEventArgs(control));
            }
		}

		protected virtual void OnItemRemoved(Control control)
		{
			Window window = control as Window;
			if (window != null)
			{
				window.Closed -= new EventHandler(OnWindowClosed);
			}
			control.IsEnabled = true;
			if (ItemRemoved != null)
            {
				ItemRemoved(this, new ControlEventArgs(control));
            }
		}

		private void OnWindowClosed(object sender, EventArgs e)
		{
			Remove((Control) sender);
		}

		public Control ActiveControl
		{
			get
			{
				return activeControl;
			}
			set
			{
				if (activeControl != value)
				{
					// Changed fires while the old control is still active, and the new value is
					// applied only before Refreshed.
					OnChanged();
					activeControl = value;
					OnRefreshed();
				}
			}
		}

		public event EventHandler Changed;

		public event EventHandler Refreshed;

		public LayerChangedHandler ItemAdded;

		public LayerChangedHandler ItemRemoved;

		private IList items = new ArrayList();

		private Control activeControl;

		protected virtual void OnChanged()
		{
			if (Changed != null)
            {
				Changed(this, EventArgs.Empty);
            }
		}

		protected virtual void OnRefreshed()
		{
			foreach (Control control in items)
			{
				control.IsEnabled = activeControl == null || activeControl == control;
			}
			if (Refreshed != null)
            {
				Refreshed(this, EventArgs.Empty);
            }
		}
	}
}
