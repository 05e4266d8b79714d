using System;
using System.Collections.Generic;
using App.Contracts;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace App.Bases
{
	/// <summary>
	/// Keeps the bounds of the items of the wrapped store: they grow as items come and are worked
	/// out again when an item on the edge leaves or moves. While locked, the work waits until the
	/// lock is released.
	/// </summary>
	public partial class TrackedCollection<T0>
	{
		public TrackedCollection(IBatchCollection<T0> inner)
		{
			this.inner = inner;
			this.owner = new FSharpRef<TrackedCollection<T0>>(this);
			this.ChangedEvent = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
			this.currentBounds = Box.Empty();
			this.itemIndex = new Dictionary<T0, T0>();
			this.changedHandler = new EventHandler<EventArgs>(this.OnItemChanged);
			this.eventHostHandler = new EventHandler(new global::XmlParsing.ClosureAdapters.StateChangeHandler<T0>(this).OnStateChanged);
			this.InitCount = 1;
			foreach (T0 item in (IEnumerable<T0>)inner)
			{
				this.Track(item);
			}
			this.UpdateBounds();
		}

		internal void OnItemAdded(T0 item)
		{
			this.Track(item);
			Box box = ((ICompletionSource)item).Source();
			this.Extend(box);
		}

		internal void OnItemsAdded(IEnumerable<T0> items)
		{
			foreach (T0 item in items)
			{
				this.OnItemAdded(item);
			}
		}

		internal void OnItemRemoved(T0 item)
		{
			this.Untrack(item);
			if (this.IsWithinBounds(((ICompletionSource)item).Source()))
			{
				this.Invalidate();
			}
		}

		internal void OnItemsReset(IEnumerable<T0> items)
		{
			foreach (T0 item in items)
			{
				if (this.itemIndex.ContainsKey(item))
				{
					this.Untrack(item);
				}
			}
			this.Invalidate();
		}

		/// <summary>
		/// Releases one lock; the last release applies the change that waited for it.
		/// </summary>
		internal void hi()
		{
			if (LockCount > 0)
			{
				LockCount = LockCount - 1;
			}
			if (LockCount == 0 && isDirty)
			{
				this.UpdateBounds();
			}
		}

		internal void Track(T0 item)
		{
			this.itemIndex[item] = item;
			((ICompletionSource)item).Completed().AddHandler(this.changedHandler);
			this.SubscribeItem(item);
		}

		internal void Untrack(T0 item)
		{
			this.itemIndex.Remove(item);
			((ICompletionSource)item).Completed().RemoveHandler(this.changedHandler);
			this.UnsubscribeItem(item);
		}

		internal void OnItemChanged(object sender, EventArgs e)
		{
			this.Invalidate();
		}

		internal void Extend(Box box)
		{
			if (this.IItem())
			{
				isDirty = true;
				return;
			}
			Box bounds = currentBounds.IsEmpty() ? box : currentBounds.Union(box);
			if (!bounds.Equals(currentBounds))
			{
				currentBounds = bounds;
				ChangedEvent.Trigger(this, EventArgs.Empty);
			}
		}

		internal void Invalidate()
		{
			isDirty = true;
			if (!this.IItem())
			{
				this.UpdateBounds();
			}
		}

		/// <summary>
		/// Works the bounds out from every item again.
		/// </summary>
		internal void UpdateBounds()
		{
			isDirty = false;
			Box bounds = Box.Empty();
			bool first = true;
			foreach (T0 item in (IEnumerable<T0>)inner)
			{
				Box box = ((ICompletionSource)item).Source();
				bounds = first ? box : bounds.Union(box);
				first = false;
			}
			if (!bounds.Equals(currentBounds))
			{
				currentBounds = bounds;
				ChangedEvent.Trigger(this, EventArgs.Empty);
			}
		}
	}
}
