using System;

namespace Hosting
{
	// It defines simple change events.
	public class ObservableState
	{
		// add the handler of index-changed event
		public void AddIndexChanged(EventHandler<EventArgs> value) 
		{
			// Lock-free add: retry until no other thread replaced the delegate between the read
			// and the swap.
			for (EventHandler<EventArgs> d1 = indexChanged, d2;;) 
			{
				d2 = d1;
				EventHandler<EventArgs> d3 = (EventHandler<EventArgs>)Delegate.Combine(d2, value);
				// CompareExchange returns the value it found; if that is not the one just combined
				// against, another thread won and the loop retries.
				d1 = System.Threading.Interlocked.CompareExchange(ref this.indexChanged, d3, d2);
				if (object.ReferenceEquals(d1, d2))
				{
					break;
				}
			}
		}

		// remove the handler of index-changed event
		public void RemoveIndexChanged(EventHandler<EventArgs> value)
		{
			for (EventHandler<EventArgs> d1 = indexChanged, d2;;) 
			{
				d2 = d1;
				// Delegate.Remove returns the list unchanged when the handler is not present, so
				// removing an unknown handler is a no-op.
				EventHandler<EventArgs> d3 = (EventHandler<EventArgs>)Delegate.Remove(d2, value);
				d1 = System.Threading.Interlocked.CompareExchange(ref this.indexChanged, d3, d2);
				if (object.ReferenceEquals(d1, d2))
				{
					break;
				}
			}
		}

		// add the handler of active-changed event
		public void AddActiveChanged(EventHandler<EventArgs> value)
		{
			for (EventHandler<EventArgs> d1 = activeChanged, d2;;) 
			{
				d2 = d1;
				EventHandler<EventArgs> d3 = (EventHandler<EventArgs>)Delegate.Combine(d2, value);
				d1 = System.Threading.Interlocked.CompareExchange(ref this.activeChanged, d3, d2);
				if (object.ReferenceEquals(d1, d2))
				{
					break;
				}
			}
		}

		// remove the handler of active-changed event
		public void RemoveActiveChanged(EventHandler<EventArgs> value)
		{
			for (EventHandler<EventArgs> d1 = activeChanged, d2;;) 
			{
				d2 = d1;
				EventHandler<EventArgs> d3 = (EventHandler<EventArgs>)Delegate.Remove(d2, value);
				d1 = System.Threading.Interlocked.CompareExchange(ref this.activeChanged, d3, d2);
				if (object.ReferenceEquals(d1, d2))
				{
					break;
				}
			}
		}

		// An event to indicate that the index has been changed.
		// It invokes the handlers of the changed event.
		protected void OnIndexChanged(EventArgs obj)
		{
			// The field is read twice, so a handler removed by another thread between the check
			// and the call can leave it null.
			if (indexChanged != null) 
			{
				indexChanged(this, obj);
			}
		}

		// An event to indicate that the active flag has been changed.
		// It invokes the handlers of the changed event.
		protected void OnActiveChanged(EventArgs obj)
		{
			if (activeChanged != null) 
			{
				activeChanged(this, obj);
			}
		}

		// Get the index value
		public int GetIndex()
		{
			return this.index;
		}

		// Set the index value
		public void SetIndex(int value)
		{
			// Setting the same value raises no event, so handlers see only real changes.
			if (this.index != value) 
			{
				this.index = value;
				this.OnIndexChanged(EventArgs.Empty);
			}
		}

		// Get the active flag
		public bool GetIsActive()
		{
			return this.isActive;
		}

		// Set the active flag
		public void SetIsActive(bool value)
		{
			// Like SetIndex, an unchanged flag raises nothing.
			if (this.isActive != value) 
			{
				this.isActive = value;
				this.OnActiveChanged(EventArgs.Empty);
			}
		}

		// the index value
		private int index;
		// the active flag
		private bool isActive;
		// the event handler for the index
		private EventHandler<EventArgs> indexChanged;
		// the event handler for the active flag
		private EventHandler<EventArgs> activeChanged;
	}
}
