using System;
using Collections;
using Panels;
using Avalonia.Controls;
using Avalonia.Media;

namespace App
{
	/// <summary>
	/// This is an abstract base element of the diagram.
	/// </summary>
	public abstract class PanelItem: IDisposable
	{
		/// <summary>
		/// Specify whether this element is disposed.
		/// </summary>
		private bool disposed;
		
		/// <summary>
		/// Store the host.
		/// </summary>
		private PanelHost host;
		
		/// <summary>
		/// Store the owner panel.
		/// </summary>
		private ItemsPanel owner;
		
		/// <summary>
		/// Stores the current value indicating whether the element is selected.
		/// </summary>
		private bool selected;
		
		/// <summary>
		/// Stores the handlers which are invoked before the host is changed.
		/// </summary>
		private EventHandler hostChanging;
		
		/// <summary>
		/// Stores the handlers which are invoked after the host has been changed.
		/// </summary>
		private EventHandler hostChanged;
		
		/// <summary>
		/// Stores the handlers which are invoked when the owner has been changed.
		/// </summary>
		private EventHandler ownerChanged;
		
		/// <summary>
		/// Stores the handlers which are invoked when the element has been selected or unselected.
		/// </summary>
		private EventHandler selectionChanged;

		/// <summary>
		/// Stores the handlers which are invoked when the element is activated.
		/// </summary>
		private EventHandler activated;

		/// <summary>
		/// Stores the handlers which are invoked when the items have been changed.
		/// </summary>
		private StyleChangedHandler itemsChanged;
		
		/// <summary>
		/// The index in parent children.
		/// </summary>
		private int index = -1;

		/// <summary>
		/// Returns the children.
		/// </summary>
		public abstract ItemCollection Items();

		/// <summary>
		/// Returns the storage of the children.
		/// </summary>
		public abstract ItemCollection ItemsStore();

		/// <summary>
		/// Returns the physical element.
		/// </summary>
		public abstract Control Visual();

		/// <summary>
		/// Sets the foreground brush.
		/// </summary>
		public abstract void SetForeground(IBrush brush);

		/// <summary>
		/// Sets the background brush.
		/// </summary>
		public abstract void SetBackground(IBrush brush);

		/// <summary>
		/// A dispose implementation.
		/// </summary>
		public void Dispose()
		{
			// Dispose runs Release only once; a second call does nothing because the flag is set
			// after Release returns.
			if (!disposed)
			{
				// If Release throws, the flag stays false and a later Dispose calls Release again.
				this.Release(true);
				disposed = true;
			}
		}

		/// <summary>
		/// Reimplement this to release resources when the element is no longer needed.
		/// </summary>
		protected virtual void Release(bool disposing)
		{
		}

		/// <summary>
		/// Returns the host to which the element is related.
		/// </summary>
		public PanelHost Host()
		{
			return host;
		}

		/// <summary>
		/// Returns the parent element.
		/// </summary>
		public PanelItem Parent()
		{
			return owner;
		}

		/// <summary>
		/// Returns the next child that follows this element.
		/// </summary>
		public PanelItem NextItem()
		{
			// A detached element has no siblings, so both neighbours are null.
			if (owner == null)
			{
				return null;
			}
			else if (index + 1 < owner.Items().Count)
			{
				return owner.Items()[index + 1];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Returns the previous child before this element.
		/// </summary>
		public PanelItem PreviousItem()
		{
			if (owner == null)
			{
				return null;
			}
			else if (index - 1 >= 0)
			{
				return owner.Items()[index - 1];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Specifies if the element is selected.
		/// </summary>
		public bool IsSelected()
		{
			return selected;
		}

		/// <summary>
		/// Requests the selection of the element.
		/// </summary>
		public void RequestSelect(bool select)
		{
			// With a host the request is delegated and the select argument is ignored; the host
			// decides the new selection state.
			if (host != null)
			{
				host.SelectItem(this);
			}
			else
			{
				// Without a host the flag is set directly and SelectionChanged fires only if the
				// value differs.
				this.SetSelected(select);
			}
		}

		/// <summary>
		/// Can be reimplemented in derived classes.
		/// </summary>
		public virtual void Reset()
		{
		}

		/// <summary>
		/// Subscribes a handler invoked before the host is changed.
		/// </summary>
		public void AddHostChanging(EventHandler handler)
		{
			// Lock-free subscribe: rebuild the delegate list from the snapshot and retry if
			// another thread replaced the field in between.
			EventHandler ab = hostChanging;
			EventHandler ac;
			do
			{
				ac = ab;
				EventHandler ad = (EventHandler)System.Delegate.Combine(ac, handler);
				ab = System.Threading.Interlocked.CompareExchange<EventHandler>(ref hostChanging, ad, ac);
			} while (ab != (object)ac);
		}

		/// <summary>
		/// Unsubscribes a handler invoked before the host is changed.
		/// </summary>
		public void RemoveHostChanging(EventHandler handler)
		{
			EventHandler ab = hostChanging;
			EventHandler ac;
			do
			{
				ac = ab;
				// Removing a handler that is not subscribed leaves the list unchanged and the
				// exchange still succeeds.
				EventHandler ad = (EventHandler)System.Delegate.Remove(ac, handler);
				ab = System.Threading.Interlocked.CompareExchange<EventHandler>(ref hostChanging, ad, ac);
			} while (ab != (object)ac);
		}

		/// <summary>
		/// Subscribes a handler invoked after the host has been changed.
		/// </summary>
		public void AddHostChanged(EventHandler handler)
		{
			EventHandler ab = hostChanged;
			EventHandler ac;
			do
			{
				ac = ab;
				EventHandler ad = (EventHandler)System.Delegate.Combine(ac, handler);
				ab = System.Threading.Interlocked.CompareExchange<EventHandler>(ref hostChanged, ad, ac);
			} while (ab != (object)ac);				
		}

		/// <summary>
		/// Unsubscribes a handler invoked after the host has been changed.
		/// </summary>
		public void RemoveHostChanged(EventHandler handler)
		{
			EventHandler ab = hostChanged;
			EventHandler ac;
			do
			{
				ac = ab;
				EventHandler ad = (EventHandler)System.Delegate.Remove(ac, handler);
				ab = System.Threading.Interlocked.CompareExchange<EventHandler>(ref hostChanged, ad, ac);
			} while (ab != (object)ac);			 
		}

		/// <summary>
		/// Subscribes a handler invoked when the owner has been changed.
		/// </summary>
		public void AddOwnerChanged(EventHandler handler)
		{
			EventHandler ab = ownerChanged;
			EventHandler ac;
			do
			{
				ac = ab;
				EventHandler ad = (EventHandler)System.Delegate.Combine(ac, handler);
				ab = System.Threading.Interlocked.CompareExchange<EventHandler>(ref ownerChanged, ad, ac);
			} while (ab != (object)ac);				
		}

		/// <summary>
		/// Unsubscribes a handler invoked when the owner has been changed.
		/// </summary>
		public void RemoveOwnerChanged(EventHandler handler)
		{
			EventHandler ab = ownerChanged;
			EventHandler ac;
			do
			{
				ac = ab;
				EventHandler ad = (EventHandler)System.Delegate.Remove(ac, handler);
				ab = System.Threading.Interlocked.CompareExchange<EventHandler>(ref ownerChanged, ad, ac);
			} while (ab != (object)ac);			 
		}

		/// <summary>
		/// Subscribes a handler invoked when the element has been selected or unselected.
		/// </summary>
		public void AddSelectionChanged(EventHandler handler)
		{
			EventHandler ab = selectionChanged;
			EventHandler ac;
			do
			{
				ac = ab;
				EventHandler ad = (EventHandler)System.Delegate.Combine(ac, handler);
				ab = System.Threading.Interlocked.CompareExchange<EventHandler>(ref selectionChanged, ad, ac);
			} while (ab != (object)ac);				
		}

		/// <summary>
		/// Unsubscribes a handler invoked when the element has been selected or unselected.
		/// </summary>
		public void RemoveSelectionChanged(EventHandler handler)
		{
			EventHandler ab = selectionChanged;
			EventHandler ac;
			do
			{
				ac = ab;
				EventHandler ad = (EventHandler)System.Delegate.Remove(ac, handler);
				ab = System.Threading.Interlocked.CompareExchange<EventHandler>(ref selectionChanged, ad, ac);
			} while (ab != (object)ac);			 
		}
		
		/// <summary>
		/// Subscribes a handler invoked when the element is activated.
		/// </summary>
		public void AddActivated(EventHandler handler)
		{
			EventHandler ab = activated;
			EventHandler ac;
			do
			{
				ac = ab;
				EventHandler ad = (EventHandler)System.Delegate.Combine(ac, handler);
				ab = System.Threading.Interlocked.CompareExchange<EventHandler>(ref activated, ad, ac);
			} while (ab != (object)ac);				
		}

		/// <summary>
		/// Unsubscribes a handler invoked when the element is activated.
		/// </summary>
		public void RemoveActivated(EventHandler handler)
		{
			EventHandler ab = activated;
			EventHandler ac;
			do
			{
				ac = ab;
				EventHandler ad = (EventHandler)System.Delegate.Remove(ac, handler);
				ab = System.Threading.Interlocked.CompareExchange<EventHandler>(ref activated, ad, ac);
			} while (ab != (object)ac);			 
		}

		/// <summary>
		/// Subscribes a handler invoked when the items have been changed.
		/// </summary>
		public void AddItemsChanged(StyleChangedHandler handler)
		{
			StyleChangedHandler ab = itemsChanged;
			StyleChangedHandler ac;
			do
			{
				ac = ab;
				StyleChangedHandler ad = (StyleChangedHandler)System.Delegate.Combine(ac, handler);
				ab = System.Threading.Interlocked.CompareExchange<StyleChangedHandler>(ref itemsChanged, ad, ac);
			} while (ab != (object)ac);				
		}

		/// <summary>
		/// Unsubscribes a handler invoked when the items have been changed.
		/// </summary>
		public void RemoveItemsChanged(StyleChangedHandler handler)
		{
			StyleChangedHandler ab = itemsChanged;
			StyleChangedHandler ac;
			do
			{
				ac = ab;
				StyleChangedHandler ad = (StyleChangedHandler)System.Delegate.Remove(ac, handler);
				ab = System.Threading.Interlocked.CompareExchange<StyleChangedHandler>(ref itemsChanged, ad, ac);
			} while (ab != (object)ac);			 
		}
		
		/// <summary>
		/// Raises an event which is generated before the host is changed.
		/// </summary>
		protected virtual void OnHostChanging(EventArgs e)
		{
			// The field is read twice, so a handler removed on another thread between the check
			// and the call can leave a null delegate.
			if (hostChanging != null) 
			{
				hostChanging(this, e);
			}
		}

		/// <summary>
		/// Raises an event which is generated after the host has been changed.
		/// </summary>
		protected virtual void OnHostChanged(EventArgs e)
		{
			if (hostChanged != null) 
			{
				hostChanged(this, e);
			}
		}

		/// <summary>
		/// Raises an event which is generated when the owner has been changed.
		/// </summary>
		protected virtual void OnOwnerChanged(EventArgs e)
		{
			if (ownerChanged != null) 
			{
				ownerChanged(this, e);
			}
		}

		/// <summary>
		/// Raises an event which is generated when the element has been selected
		/// or unselected.
		/// </summary>
		protected virtual void OnSelectionChanged(EventArgs e)
		{
			if (selectionChanged != null) 
			{
				selectionChanged(this, e);
			}
		}

		/// <summary>
		/// Raises an event which is generated when the element is activated.
		/// </summary>
		protected virtual void OnActivated(EventArgs e)
		{
			if (activated != null) 
			{
				activated(this, e);
			}
		}
		
		/// <summary>
		/// Raises an event which is generated when the items have been changed.
		/// </summary>
		protected virtual void OnItemsChanged(ItemEventArgs e)
		{
			if (itemsChanged != null) 
			{
				itemsChanged(this, e);
			}
		}
		
		/// <summary>
		/// Attach the element to a host.
		/// </summary>
		internal void SetHost(PanelHost value)
		{
			// Setting the same host again raises no events.
			if (host != value) 
			{
				// HostChanging fires while the old host is still stored, so handlers can
				// unsubscribe from it; HostChanged sees the new one.
				this.OnHostChanging(EventArgs.Empty);
				host = value;
				this.OnHostChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Attaches the element to the new owner.
		/// </summary>
		internal void SetOwner(ItemsPanel value)
		{
			// Unlike the host, an owner change has only an after-event.
			if (owner != value) 
			{
				owner = value;
				this.OnOwnerChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Sets the element index.
		/// </summary>
		internal void SetIndex(int value)
		{
			// No range check; -1 marks an element outside any panel.
			index = value;
		}

		/// <summary>
		/// Select or unselect the element.
		/// </summary>
		internal void SetSelected(bool value)
		{
			// Repeated selection with the same value raises nothing.
			if (selected != value) 
			{
				selected = value;
				this.OnSelectionChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Activates the element.
		/// </summary>
		internal void Activate(EventArgs e)
		{
			this.OnActivated(e);
		}
		
		/// <summary>
		/// Forward the specified event arguments.
		/// </summary>
		internal void RaiseItemsChanged(ItemEventArgs e)
		{
			this.OnItemsChanged(e);
		}
		
		/// <summary>
		/// Returns the current owner.
		/// </summary>
		internal ItemsPanel OwnerPanel()
		{
			return owner;
		}
		
		/// <summary>
		/// Return the current element index.
		/// </summary>
		internal int GetIndex()
		{
			return index;
		}
	}
}
