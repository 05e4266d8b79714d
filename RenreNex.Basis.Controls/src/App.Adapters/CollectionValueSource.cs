using System;
using System.Collections;

using App.Core;
using Core;

namespace App.Adapters
{
	/// <summary>
	/// Represents a view over a segment of properties that notifies about their changes.
	/// </summary>
	public abstract class CollectionValueSource : SegmentView, ICollectionView, IEnumerable
	{
		/// <summary>
		/// CommonValueSource attaches by list: insert to PropertyAdded, update to PropertyRemoved,
		/// delete to PropertiesAdded, commit to PropertiesRemoved, expire to
		/// PropertyContentChanged, refresh to PropertyChanging.
		/// </summary>
		private event ItemTransferHandler insertHandlers;
		private event ItemTransferHandler updateHandlers;
		private event ItemsEventHandler deleteHandlers;
		private event ItemsEventHandler commitHandlers;
		private event ItemTransferHandler expireHandlers;
		private event ItemTransferHandler refreshHandlers;

		/// <summary>
		/// Creates a new view over a segment of the specified collection.
		/// </summary>
		/// <param name="collection">A collection of properties.</param>
		/// <param name="offset">The start of the segment.</param>
		/// <param name="width">The length of the segment.</param>
		protected CollectionValueSource(IEnumerable collection, int offset, int width) : base(collection, offset, width)
		{
		} // CollectionValueSource

		/// <summary>
		/// Checks whether the view contains the specified property.
		/// </summary>
		/// <param name="item">A property.</param>
		/// <returns>True if the property is contained, otherwise is false.</returns>
		public virtual bool Contains(ValueSource item)
		{
			// Scans only the segment given by offset and width, not the whole collection;
			// object.Equals means a null item matches a null entry.
			SegmentView.SegmentEnumerator enumerator = this.GetSegmentEnumerator();
			while (enumerator.MoveNext())
			{
				if (object.Equals(enumerator.CurrentValue(), item))
				{
					return true;
				}
			}
			return false;
		} // Contains

		/// <summary>
		/// Adds new handler.
		/// </summary>
		/// <param name="value">A notifier handler.</param>
		public void AttachOnInsert(ItemTransferHandler value)
		{
			// Attaching the same handler twice makes it run twice; one detach removes one copy.
			insertHandlers += value;
		} // AttachOnInsert

		/// <summary>
		/// Removes the handler.
		/// </summary>
		/// <param name="value">A notifier handler.</param>
		public void DetachOnInsert(ItemTransferHandler value)
		{
			// Detaching a handler that was never attached has no effect.
			insertHandlers -= value;
		} // DetachOnInsert

		/// <summary>
		/// Adds new handler.
		/// </summary>
		/// <param name="value">A notifier handler.</param>
		public void AttachOnUpdate(ItemTransferHandler value)
		{
			updateHandlers += value;
		} // AttachOnUpdate

		/// <summary>
		/// Removes the handler.
		/// </summary>
		/// <param name="value">A notifier handler.</param>
		public void DetachOnUpdate(ItemTransferHandler value)
		{
			updateHandlers -= value;
		} // DetachOnUpdate

		/// <summary>
		/// Adds new handler.
		/// </summary>
		/// <param name="value">A notifier handler.</param>
		public void AttachOnDelete(ItemsEventHandler value)
		{
			deleteHandlers += value;
		} // AttachOnDelete

		/// <summary>
		/// Removes the handler.
		/// </summary>
		/// <param name="value">A notifier handler.</param>
		public void DetachOnDelete(ItemsEventHandler value)
		{
			deleteHandlers -= value;
		} // DetachOnDelete

		/// <summary>
		/// Adds new handler.
		/// </summary>
		/// <param name="value">A notifier handler.</param>
		public void AttachOnCommit(ItemsEventHandler value)
		{
			commitHandlers += value;
		} // AttachOnCommit

		/// <summary>
		/// Removes the handler.
		/// </summary>
		/// <param name="value">A notifier handler.</param>
		public void DetachOnCommit(ItemsEventHandler value)
		{
			commitHandlers -= value;
		} // DetachOnCommit

		/// <summary>
		/// Adds new handler.
		/// </summary>
		/// <param name="value">A notifier handler.</param>
		public void AttachOnExpire(ItemTransferHandler value)
		{
			expireHandlers += value;
		} // AttachOnExpire

		/// <summary>
		/// Removes the handler.
		/// </summary>
		/// <param name="value">A notifier handler.</param>
		public void DetachOnExpire(ItemTransferHandler value)
		{
			expireHandlers -= value;
		} // DetachOnExpire

		/// <summary>
		/// Adds new handler.
		/// </summary>
		/// <param name="value">A notifier handler.</param>
		public void AttachOnRefresh(ItemTransferHandler value)
		{
			refreshHandlers += value;
		} // AttachOnRefresh

		/// <summary>
		/// Removes the handler.
		/// </summary>
		/// <param name="value">A notifier handler.</param>
		public void DetachOnRefresh(ItemTransferHandler value)
		{
			refreshHandlers -= value;
		} // DetachOnRefresh

		/// <summary>
		/// Invokes the insert handlers.
		/// </summary>
		/// <param name="value">A property.</param>
		protected virtual void OnValueChanged(ValueSource value)
		{
			// With no handler attached, raising is a no-op; handlers run synchronously on the
			// raising thread, in attach order.
			if (insertHandlers != null)
			{
				insertHandlers(value);
			}
		} // OnValueChanged

		/// <summary>
		/// Invokes the update handlers.
		/// </summary>
		/// <param name="value">A property.</param>
		protected virtual void OnValueChanging(ValueSource value)
		{
			if (updateHandlers != null)
			{
				updateHandlers(value);
			}
		} // OnValueChanging

		/// <summary>
		/// Invokes the delete handlers.
		/// </summary>
		/// <param name="collection">A collection of properties.</param>
		protected virtual void OnItemsAdded(IEnumerable collection)
		{
			// Handlers receive the whole collection in one call rather than one call per element.
			if (deleteHandlers != null)
			{
				deleteHandlers(collection);
			}
		} // OnItemsAdded

		/// <summary>
		/// Invokes the commit handlers.
		/// </summary>
		/// <param name="collection">A collection of properties.</param>
		protected virtual void OnItemsRemoved(IEnumerable collection)
		{
			if (commitHandlers != null)
			{
				commitHandlers(collection);
			}
		} // OnItemsRemoved

		/// <summary>
		/// Invokes the expire handlers.
		/// </summary>
		/// <param name="value">A property.</param>
		protected virtual void OnStateChanged(ValueSource value)
		{
			if (expireHandlers != null)
			{
				expireHandlers(value);
			}
		} // OnStateChanged

		/// <summary>
		/// Invokes the refresh handlers.
		/// </summary>
		/// <param name="value">A property.</param>
		protected virtual void OnStateChanging(ValueSource value)
		{
			if (refreshHandlers != null)
			{
				refreshHandlers(value);
			}
		} // OnStateChanging
	} // CollectionValueSource
} // App.Adapters
