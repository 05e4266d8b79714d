/*
 * Stores ValueSource cells in groups, one group per ICounter descriptor. A group id is matched to
 * a descriptor's GetCount value, and that descriptor's GetCapacity sets how many cells the group
 * holds. Storage is allocated on the first SetCell for a group. Each stored cell is watched
 * through a per-slot CellSubscriber, which turns the cell's changed and changing events into
 * cellUpdated and cellRefreshed notifications carrying group and index. Assigning and releasing a
 * cell raise cellAssigned and cellReleased.
 */
namespace Nodes
{
	using App.Core;
	using Core;

	using System;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using System.Threading;

	[DefaultMember("Item")]
	public class GroupedCollection : IIndexable
	{
		/// <summary>
		/// There is one subscriber per slot. It is created on first assignment and reused for every
		/// later cell in that slot, and it remembers the group id passed to SetCell, not the
		/// descriptor position.
		/// </summary>
		protected class CellSubscriber
		{
			private GroupedCollection owner;

			private int group;

			private int index;

			public CellSubscriber(GroupedCollection owner, int group, int index)
			{
				this.owner = owner;
				this.group = group;
				this.index = index;
			}

			private void OnCellChanged(object sender, EventArgs args)
			{
				// The sender is cast to ValueSource, so a cell must raise its events with a
				// ValueSource as sender.
				this.owner.OnCellUpdated(this.group, this.index, (ValueSource)sender);
			}

			private void OnCellChanging(object sender, EventArgs args)
			{
				this.owner.OnCellRefreshed(this.group, this.index, (ValueSource)sender);
			}

			public void Subscribe(ValueSource cell)
			{
				cell.AddChangedHandler(new EventHandler(this.OnCellChanged));
				cell.AddChangingHandler(new EventHandler(this.OnCellChanging));
				// Both handlers are attached before cellAssigned fires, so a change raised from
				// inside an assigned listener is already relayed.
				this.owner.OnCellAssigned(this.group, this.index, cell);
			}

			public void Unsubscribe(ValueSource cell)
			{
				// Fresh delegates over the same method and instance compare equal to those added,
				// so these removals detach the earlier ones.
				cell.RemoveChangedHandler(new EventHandler(this.OnCellChanged));
				cell.RemoveChangingHandler(new EventHandler(this.OnCellChanging));
				this.owner.OnCellReleased(this.group, this.index, cell);
			}
		}

		/// <summary>
		/// A descriptor's position in this array is its row in cells and subscribers; the group id
		/// is the descriptor's count, not this position.
		/// </summary>
		private ICounter[] descriptors;

		/// <summary>
		/// Stays null until the first SetCell, and each inner array stays null until its group is
		/// first set.
		/// </summary>
		private ValueSource[][] cells;

		private CellSubscriber[][] subscribers;

		private StorageHandler cellAssigned;

		private StorageHandler cellReleased;

		private StorageHandler cellUpdated;

		private StorageHandler cellRefreshed;

		public GroupedCollection(ICounter[] descriptors)
		{
			this.descriptors = descriptors;
			this.cells = null;
			this.subscribers = null;
		}

		[SpecialName]
		public ValueSource GetCell(int group, int index)
		{
			// Linear search: with descriptors whose counts are 1 and 2, group 2 stops at position
			// 1 and reads cells[1][index].
			int num = 0;
			while (num < this.descriptors.Length)
			{
				if (group == this.descriptors[num].GetCount())
				{
					ValueSource[] array = (this.cells == null) ? null : this.cells[num];
					if (array != null)
					{
						return array[index];
					}
					return null;
				}
				else
				{
					num++;
				}
			}
			// Returns null for an unknown group, for a group never set, or for an empty slot. An
			// index at or above the group's capacity throws from the array access.
			return null;
		}

		[SpecialName]
		public void SetCell(int group, int index, ValueSource cell)
		{
			int num = 0;
			while (num < this.descriptors.Length)
			{
				if (group == this.descriptors[num].GetCount())
				{
					if (this.cells == null)
					{
						this.cells = new ValueSource[this.descriptors.Length][];
						this.subscribers = new CellSubscriber[this.descriptors.Length][];
					}
					ValueSource[] array = this.cells[num];
					CellSubscriber[] array2 = this.subscribers[num];
					if (array == null)
					{
						array = (this.cells[num] = new ValueSource[this.descriptors[num].GetCapacity()]);
						array2 = (this.subscribers[num] = new CellSubscriber[this.descriptors[num].GetCapacity()]);
					}
					// Reference comparison: setting the same instance again does nothing and
					// raises no events.
					ValueSource previous = array[index];
					if (previous != cell)
					{
						array[index] = cell;
						CellSubscriber subscriber = array2[index];
						if (subscriber == null)
						{
							subscriber = (array2[index] = new CellSubscriber(this, group, index));
						}
						// The new cell is subscribed before the old one is released, so listeners
						// see cellAssigned for the new cell, then cellReleased for the old.
						// Passing null only releases.
						if (cell != null)
						{
							subscriber.Subscribe(cell);
						}
						if (previous != null)
						{
							subscriber.Unsubscribe(previous);
						}
					}
					return;
				}
				else
				{
					num++;
				}
			}
			// Unlike GetCell, an unknown group id is an error here.
			throw new ArgumentException("Invalid group identificator: " + group);
		}

		[SpecialName]
		public ICounter[] GetDescriptors()
		{
			return this.descriptors;
		}

		[SpecialName]
		public void AddCellAssigned(StorageHandler handler)
		{
			StorageHandler current = this.cellAssigned;
			StorageHandler previous;
			do
			{
				previous = current;
				StorageHandler value = (StorageHandler)Delegate.Combine(previous, handler);
				// Retries if another thread changed the field between the read and the exchange.
				current = Interlocked.CompareExchange<StorageHandler>(ref this.cellAssigned, value, previous);
			}
			while (current != previous);
		}

		[SpecialName]
		public void RemoveCellAssigned(StorageHandler handler)
		{
			StorageHandler current = this.cellAssigned;
			StorageHandler previous;
			do
			{
				previous = current;
				StorageHandler value = (StorageHandler)Delegate.Remove(previous, handler);
				current = Interlocked.CompareExchange<StorageHandler>(ref this.cellAssigned, value, previous);
			}
			while (current != previous);
		}

		[SpecialName]
		public void AddCellReleased(StorageHandler handler)
		{
			StorageHandler current = this.cellReleased;
			StorageHandler previous;
			do
			{
				previous = current;
				StorageHandler value = (StorageHandler)Delegate.Combine(previous, handler);
				current = Interlocked.CompareExchange<StorageHandler>(ref this.cellReleased, value, previous);
			}
			while (current != previous);
		}

		[SpecialName]
		public void RemoveCellReleased(StorageHandler handler)
		{
			StorageHandler current = this.cellReleased;
			StorageHandler previous;
			do
			{
				previous = current;
				StorageHandler value = (StorageHandler)Delegate.Remove(previous, handler);
				current = Interlocked.CompareExchange<StorageHandler>(ref this.cellReleased, value, previous);
			}
			while (current != previous);
		}

		[SpecialName]
		public void AddCellUpdated(StorageHandler handler)
		{
			StorageHandler current = this.cellUpdated;
			StorageHandler previous;
			do
			{
				previous = current;
				StorageHandler value = (StorageHandler)Delegate.Combine(previous, handler);
				current = Interlocked.CompareExchange<StorageHandler>(ref this.cellUpdated, value, previous);
			}
			while (current != previous);
		}

		[SpecialName]
		public void RemoveCellUpdated(StorageHandler handler)
		{
			StorageHandler current = this.cellUpdated;
			StorageHandler previous;
			do
			{
				previous = current;
				StorageHandler value = (StorageHandler)Delegate.Remove(previous, handler);
				current = Interlocked.CompareExchange<StorageHandler>(ref this.cellUpdated, value, previous);
			}
			while (current != previous);
		}

		[SpecialName]
		public void AddCellRefreshed(StorageHandler handler)
		{
			StorageHandler current = this.cellRefreshed;
			StorageHandler previous;
			do
			{
				previous = current;
				StorageHandler value = (StorageHandler)Delegate.Combine(previous, handler);
				current = Interlocked.CompareExchange<StorageHandler>(ref this.cellRefreshed, value, previous);
			}
			while (current != previous);
		}

		[SpecialName]
		public void RemoveCellRefreshed(StorageHandler handler)
		{
			StorageHandler current = this.cellRefreshed;
			StorageHandler previous;
			do
			{
				previous = current;
				StorageHandler value = (StorageHandler)Delegate.Remove(previous, handler);
				current = Interlocked.CompareExchange<StorageHandler>(ref this.cellRefreshed, value, previous);
			}
			while (current != previous);
		}

		/// <summary>
		/// Called from CellSubscriber.Subscribe after the cell's handlers are attached; derived
		/// classes may override it to act alongside or instead of the registered handlers.
		/// </summary>
		protected virtual void OnCellAssigned(int group, int index, ValueSource cell)
		{
			if (this.cellAssigned != null)
			{
				this.cellAssigned(group, index, cell);
			}
		}

		protected virtual void OnCellReleased(int group, int index, ValueSource cell)
		{
			if (this.cellReleased != null)
			{
				this.cellReleased(group, index, cell);
			}
		}

		protected virtual void OnCellUpdated(int group, int index, ValueSource cell)
		{
			if (this.cellUpdated != null)
			{
				this.cellUpdated(group, index, cell);
			}
		}

		protected virtual void OnCellRefreshed(int group, int index, ValueSource cell)
		{
			if (this.cellRefreshed != null)
			{
				this.cellRefreshed(group, index, cell);
			}
		}
	}
}
