using System;
using System.Collections;
using App.Abstractions;
using Collections;

namespace RenreNex.UI.Projects
{
	/// <summary>
	/// The pages of a project as a collection of items that tells when pages come and go.
	/// </summary>
	public class PageItems : ICollection
	{
		private readonly DiagramList pages;
		private OpenHandler added;
		private OpenHandler removed;

		public PageItems(DiagramList pages)
		{
			this.pages = pages;
			pages.AddItemAdded(OnPageAdded);
			pages.AddItemRemoved(OnPageRemoved);
		}

		public int Count
		{
			get { return pages.Count; }
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		public object SyncRoot
		{
			get { return pages; }
		}

		public void CopyTo(Array array, int index)
		{
			foreach (object page in pages)
			{
				array.SetValue(page, index++);
			}
		}

		public IEnumerator GetEnumerator()
		{
			return pages.GetEnumerator();
		}

		/// <summary>
		/// Adds a handler of the pages added.
		/// </summary>
		public void AddAddedHandler(OpenHandler handler)
		{
			added += handler;
		}

		/// <summary>
		/// Adds a handler of the pages removed.
		/// </summary>
		public void AddRemovedHandler(OpenHandler handler)
		{
			removed += handler;
		}

		/// <summary>
		/// Removes a handler of the pages added.
		/// </summary>
		public void RemoveAddedHandler(OpenHandler handler)
		{
			added -= handler;
		}

		/// <summary>
		/// Removes a handler of the pages removed.
		/// </summary>
		public void RemoveRemovedHandler(OpenHandler handler)
		{
			removed -= handler;
		}

		private void OnPageAdded(object sender, ItemChangeArgs e)
		{
			if (added != null)
			{
				added(this, new ItemsChangedEventArgs(new object[] { e.GetItem() }));
			}
		}

		private void OnPageRemoved(object sender, ItemChangeArgs e)
		{
			if (removed != null)
			{
				removed(this, new ItemsChangedEventArgs(new object[] { e.GetItem() }));
			}
		}
	}
}
