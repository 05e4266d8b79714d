/*
 * Wraps an inner IBatchCollection and forwards storage, enumeration and spatial queries to it.
 * After a mutation actually changes the inner collection, it calls OnItemAdded, OnItemsAdded,
 * OnItemRemoved or OnItemsReset. Every public or interface member first checks InitCount and fails
 * through FailInit while it is below 1, so nothing can be used before initialization completes.
 * Through ICompletionSource it exposes the same bounds and change event as GetBounds and
 * GetChanged. It also keeps a lock counter and attaches a shared handler to the location events of
 * items that are XmlElement instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App.Contracts;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace App.Bases
{
	[Serializable]
	public partial class TrackedCollection<T0> : ICompletionSource, IBatchCollection<T0>, IEnumerable where T0 : IChangeContext
	{
		/// <summary>
		/// Backing store that receives every add, remove, clear and query.
		/// </summary>
		internal IBatchCollection<T0> inner;

		internal FSharpRef<TrackedCollection<T0>> owner;

		internal FSharpEvent<EventHandler<EventArgs>, EventArgs> ChangedEvent;

		/// <summary>
		/// Shared by GetBounds and ICompletionSource.Source, and used as the reference box in
		/// IsWithinBounds.
		/// </summary>
		internal Box currentBounds;

		internal Dictionary<T0, T0> itemIndex;

		internal bool isDirty;

		internal bool isLocked;

		/// <summary>
		/// Raised by IncrementLock and read by IItem.
		/// </summary>
		internal int LockCount;

		internal EventHandler<EventArgs> changedHandler;

		/// <summary>
		/// One delegate instance is attached in SubscribeItem and detached in UnsubscribeItem, so
		/// both must use this same field for RemoveHandler to match.
		/// </summary>
		internal EventHandler eventHostHandler;

		/// <summary>
		/// Initialization gate: while it is 0 or less, every guarded member below fails instead of
		/// returning.
		/// </summary>
		internal int InitCount;

		public Box GetBounds()
		{
			if (InitCount < 1)
			{
				LanguagePrimitives.IntrinsicFunctions.FailInit();
			}
			return currentBounds;
		}

		public IEvent<EventHandler<EventArgs>, EventArgs> GetChanged()
		{
			if (InitCount < 1)
			{
				LanguagePrimitives.IntrinsicFunctions.FailInit();
			}
			return ChangedEvent.Publish;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			if (InitCount < 1)
			{
				LanguagePrimitives.IntrinsicFunctions.FailInit();
			}
			return inner.GetEnumerator();
		}

		/// <summary>
		/// Once initialized, the wrapper is always writable, whatever the inner collection is.
		/// </summary>
		bool ICollection<T0>.IsReadOnly
		{
			get
			{
				if (InitCount < 1)
				{
					LanguagePrimitives.IntrinsicFunctions.FailInit();
				}
				return false;
			}
		}

		int ICollection<T0>.Count
		{
			get
			{
				if (InitCount < 1)
				{
					LanguagePrimitives.IntrinsicFunctions.FailInit();
				}
				return inner.Count;
			}
		}

		IEnumerator<T0> IEnumerable<T0>.GetEnumerator()
		{
			if (InitCount < 1)
			{
				LanguagePrimitives.IntrinsicFunctions.FailInit();
			}
			return inner.GetEnumerator();
		}

		void ICollection<T0>.Add(T0 item)
		{
			TrackedCollection<T0> diagramSlot = this;
			if (InitCount < 1)
			{
				LanguagePrimitives.IntrinsicFunctions.FailInit();
			}
            // The item is stored in the inner collection before the hook runs, so the hook sees
            // the item already present.
            inner.Add(item);
			diagramSlot.OnItemAdded(item);
		}

		void IBatchCollection<T0>.AddRange(IEnumerable<T0> value)
		{
			TrackedCollection<T0> diagramSlot = this;
			if (InitCount < 1)
			{
				LanguagePrimitives.IntrinsicFunctions.FailInit();
			}
			inner.AddRange(value);
			// The hook receives the same sequence object the caller passed in.
			diagramSlot.OnItemsAdded(value);
		}

		bool ICollection<T0>.Remove(T0 item)
		{
			TrackedCollection<T0> diagramSlot = this;
			if (InitCount < 1)
			{
				LanguagePrimitives.IntrinsicFunctions.FailInit();
			}
			// Removing an item the inner collection does not hold returns false without calling
			// the removal hook.
			if (!inner.Remove(item))
			{
				return false;
			}
			diagramSlot.OnItemRemoved(item);
			return true;
		}

		void IBatchCollection<T0>.ReplaceAll(IEnumerable<T0> value)
		{
			TrackedCollection<T0> diagramSlot = this;
			if (InitCount < 1)
			{
				LanguagePrimitives.IntrinsicFunctions.FailInit();
			}
			inner.ReplaceAll(value);
			// The reset hook gets the replacement items, not the ones that were displaced.
			diagramSlot.OnItemsReset(value);
		}

		void ICollection<T0>.Clear()
		{
			TrackedCollection<T0> diagramSlot = this;
			if (InitCount < 1)
			{
				LanguagePrimitives.IntrinsicFunctions.FailInit();
			}
			// The items are copied into a list before Clear, so the reset hook receives the
			// removed items rather than an empty view of the cleared collection.
			IEnumerable<T0> items = SeqModule.ToList(inner);
            inner.Clear();
			diagramSlot.OnItemsReset(items);
		}

		bool ICollection<T0>.Contains(T0 item)
		{
			if (InitCount < 1)
			{
				LanguagePrimitives.IntrinsicFunctions.FailInit();
			}
			return inner.Contains(item);
		}

		void ICollection<T0>.CopyTo(T0[] array, int arrayIndex)
		{
			if (InitCount < 1)
			{
				LanguagePrimitives.IntrinsicFunctions.FailInit();
			}
            inner.CopyTo(array, arrayIndex);
		}

		IEnumerable<T0> IBatchCollection<T0>.Query(Box area, ItemComparer group)
		{
			if (InitCount < 1)
			{
				LanguagePrimitives.IntrinsicFunctions.FailInit();
			}
			// Queries pass straight through and raise no hook.
			return inner.Query(area, group);
		}

		IEnumerable<T0> IBatchCollection<T0>.Query(Point line, ItemComparer group)
		{
			if (InitCount < 1)
			{
				LanguagePrimitives.IntrinsicFunctions.FailInit();
			}
			return inner.Query(line, group);
		}

		IEnumerable<T0> IBatchCollection<T0>.QueryRange(double left, double top, ItemComparer group)
		{
			if (InitCount < 1)
			{
				LanguagePrimitives.IntrinsicFunctions.FailInit();
			}
			return inner.QueryRange(left, top, group);
		}

		Box ICompletionSource.Source()
		{
			TrackedCollection<T0> diagramSlot = this;
			if (InitCount < 1)
			{
				LanguagePrimitives.IntrinsicFunctions.FailInit();
			}
			// Source and Completed reuse GetBounds and GetChanged, so both interfaces share one
			// bounds value and one event.
			return diagramSlot.GetBounds();
		}

		IEvent<EventHandler<EventArgs>, EventArgs> ICompletionSource.Completed()
		{
			TrackedCollection<T0> diagramSlot = this;
			if (InitCount < 1)
			{
				LanguagePrimitives.IntrinsicFunctions.FailInit();
			}
			return diagramSlot.GetChanged();
		}

		internal bool IsWithinBounds(Box area)
		{
			// An empty area returns false before any edge is compared.
			if (area.IsEmpty())
			{
				return false;
			}
			// Returns true as soon as any one edge reaches or passes the matching edge of
			// currentBounds. With bounds at (0, 0) of size 10 by 10, an area at (5, 5) of size 1
			// gives false, while the same area moved to left -1 gives true.
			return area.Left() <= currentBounds.Left() || area.Top() <= currentBounds.Top() || area.Left() + area.Width() >= currentBounds.Left() + currentBounds.Width() || area.Top() + area.Height() >= currentBounds.Top() + currentBounds.Height();
		}

		internal bool IItem()
		{
			// Returns true while LockCount is positive, for example after a single IncrementLock.
			return LockCount > 0;
		}

		internal void IncrementLock()
		{
			LockCount = LockCount + 1;
		}

		internal void SubscribeItem(T0 item)
		{
			// The item is boxed so it can be type-tested, because T0 is constrained only to
			// IChangeContext; items that are not XmlElement are left unsubscribed.
			object obj = item;
			if (obj is XmlElement element)
			{
                element.GetNotifier().StateChanged().AddHandler(eventHostHandler);
			}
		}

		internal void UnsubscribeItem(T0 item)
		{
			object obj = item;
			if (obj is XmlElement element)
			{
                element.GetNotifier().StateChanged().RemoveHandler(eventHostHandler);
			}
		}
	}
}
