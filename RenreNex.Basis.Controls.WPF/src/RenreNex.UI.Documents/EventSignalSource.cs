using System;
using Collections;

namespace RenreNex.UI.Documents
{
	/// <summary>
	/// The pages of a project as a page table shows them: each page of the model, and the news
	/// of a page inserted, removed or replaced. A page moved is removed from its place and
	/// inserted at the other.
	/// </summary>
	public class EventSignalSource
	{
		private readonly DiagramList pages;

		public EventSignalSource(DiagramList pages)
		{
			this.pages = pages;
			pages.AddItemAdded(OnItemAdded);
			pages.AddItemRemoved(OnItemRemoved);
			pages.AddItemMoved(OnItemMoved);
			pages.AddItemReplaced(OnItemReplaced);
		}

		/// <summary>
		/// Raised when a new page is inserted at its index.
		/// </summary>
		public event EventHandler<EventSignalSourceArgs> InsertAt;

		/// <summary>
		/// Raised when a page is taken from its index.
		/// </summary>
		public event EventHandler<EventSignalSourceArgs> Remove;

		/// <summary>
		/// Raised when the page at the index is replaced by another.
		/// </summary>
		public event EventHandler<EventSignalSourceArgs> Replace;

		/// <summary>
		/// Raised when a page that was taken out is put back at another index.
		/// </summary>
		public event EventHandler<EventSignalSourceArgs> Insert;

		/// <summary>
		/// Gets the pages themselves.
		/// </summary>
		public DiagramList Pages
		{
			get { return pages; }
		}

		public int Count
		{
			get { return pages.Count; }
		}

		public DiagramList this[int index]
		{
			get { return pages.GetItem(index); }
		}

		public int IndexOf(DiagramList page)
		{
			return pages.IndexOf(page);
		}

		public void Add(DiagramList page)
		{
			pages.Add(page);
		}

		public void RemovePage(DiagramList page)
		{
			pages.Remove(page);
		}

		/// <summary>
		/// Moves the page at the one index to the other.
		/// </summary>
		public void MoveTo(int sourceIndex, int targetIndex)
		{
			pages.Move(sourceIndex, targetIndex);
		}

		private void OnItemAdded(object sender, ItemChangeArgs e)
		{
			if (InsertAt != null)
			{
				InsertAt(this, new EventSignalSourceArgs(e.GetItem(), e.GetIndex()));
			}
		}

		private void OnItemRemoved(object sender, ItemChangeArgs e)
		{
			if (Remove != null)
			{
				Remove(this, new EventSignalSourceArgs(e.GetItem(), e.GetIndex()));
			}
		}

		private void OnItemMoved(object sender, ItemMovedArgs e)
		{
			if (Remove != null)
			{
				Remove(this, new EventSignalSourceArgs(e.GetItem(), e.GetSourceIndex()));
			}
			if (Insert != null)
			{
				Insert(this, new EventSignalSourceArgs(e.GetItem(), e.GetTargetIndex()));
			}
		}

		private void OnItemReplaced(object sender, ItemReplacedArgs e)
		{
			if (Replace != null)
			{
				Replace(this, new EventSignalSourceArgs(e.GetItem(), e.GetIndex()));
			}
		}
	}

	/// <summary>
	/// A page of a page source and its index.
	/// </summary>
	public class EventSignalSourceArgs : EventArgs
	{
		private readonly DiagramList value;
		private readonly int index;

		public EventSignalSourceArgs(DiagramList value, int index)
		{
			this.value = value;
			this.index = index;
		}

		public DiagramList Value
		{
			get { return value; }
		}

		public int Index
		{
			get { return index; }
		}
	}
}
