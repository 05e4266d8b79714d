/*
 * Presents another IIndexable without allowing writes. Reads, descriptors and all handler
 * registrations pass straight to the inner collection, while SetCell always throws
 * NotSupportedException. Handlers added here are registered on the inner collection, so they hear
 * changes made through it, and removing the same delegate here or there detaches them.
 */
namespace Nodes
{
	using App.Core;
	using Core;

	using System;
	using System.Reflection;
	using System.Runtime.CompilerServices;

	[DefaultMember("Item")]
	public class ReadOnlyGroupedCollection : IIndexable
	{
		/// <summary>
		/// No cells are copied, so changes made directly to this inner collection stay visible
		/// through this view.
		/// </summary>
		private IIndexable inner;

		public ReadOnlyGroupedCollection(IIndexable inner)
		{
			this.inner = inner;
		}

		[SpecialName]
		public void AddCellAssigned(StorageHandler handler)
		{
			this.inner.AddCellAssigned(handler);
		}

		[SpecialName]
		public void RemoveCellAssigned(StorageHandler handler)
		{
			this.inner.RemoveCellAssigned(handler);
		}

		[SpecialName]
		public void AddCellReleased(StorageHandler handler)
		{
			this.inner.AddCellReleased(handler);
		}

		[SpecialName]
		public void RemoveCellReleased(StorageHandler handler)
		{
			this.inner.RemoveCellReleased(handler);
		}

		[SpecialName]
		public void AddCellUpdated(StorageHandler handler)
		{
			this.inner.AddCellUpdated(handler);
		}

		[SpecialName]
		public void RemoveCellUpdated(StorageHandler handler)
		{
			this.inner.RemoveCellUpdated(handler);
		}

		[SpecialName]
		public void AddCellRefreshed(StorageHandler handler)
		{
			this.inner.AddCellRefreshed(handler);
		}

		[SpecialName]
		public void RemoveCellRefreshed(StorageHandler handler)
		{
			this.inner.RemoveCellRefreshed(handler);
		}

		[SpecialName]
		public ValueSource GetCell(int group, int index)
		{
			return this.inner.GetCell(group, index);
		}

		[SpecialName]
		public void SetCell(int group, int index, ValueSource cell)
		{
			throw new NotSupportedException();
		}

		[SpecialName]
		public ICounter[] GetDescriptors()
		{
			return this.inner.GetDescriptors();
		}
	}
}
