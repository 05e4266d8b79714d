using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Control;

namespace Collections
{
	/// <summary>
	/// A diagram page of the project and the pages it holds, in order. The holder tells when a
	/// page is added, removed, moved or changed in place; a page tells when its name or state
	/// changes. The changes made on a page are recorded in its batches.
	/// </summary>
	public class DiagramList : UndoBatch, IEnumerable, IDisposable
	{
		private readonly List<DiagramList> items = new List<DiagramList>();
		private readonly DiagramInfo info;
		private readonly FSharpEvent<EventHandler, EventArgs> changed = new FSharpEvent<EventHandler, EventArgs>();
		private DiagramList owner;
		private global::Documents.Document document;
		private bool shown = true;
		private bool confirmed;
		private bool disposed;
		private LinkHandler itemAdded;
		private LinkHandler itemRemoved;
		private PointHandler itemMoved;
		private ModelChangedHandler itemReplaced;

		public DiagramList(string name)
		{
			info = new DiagramInfo(name);
			info.AddChanged(OnInfoChanged);
		}

		/// <summary>
		/// The number of pages held.
		/// </summary>
		public int Count
		{
			get
			{
				return items.Count;
			}
		}

		/// <summary>
		/// Whether the page has been confirmed by its owner, as when it was loaded or created by
		/// the user.
		/// </summary>
		public bool IsConfirmed
		{
			get
			{
				return confirmed;
			}
			set
			{
				confirmed = value;
			}
		}

		/// <summary>
		/// The list that holds this page, or null.
		/// </summary>
		public DiagramList Owner
		{
			get
			{
				return owner;
			}
		}

		/// <summary>
		/// The document of the page's elements, which its canvas shows and edits.
		/// </summary>
		public global::Documents.Document GetDocument()
		{
			if (document == null)
			{
				document = new global::Documents.Document(info.GetText());
			}
			return document;
		}

		public DiagramInfo GetInfo()
		{
			return info;
		}

		public DiagramInfo GetName()
		{
			return info;
		}

		public DiagramList GetItem(int index)
		{
			return items[index];
		}

		public int IndexOf(DiagramList item)
		{
			return items.IndexOf(item);
		}

		public void Add(DiagramList item)
		{
			Insert(items.Count, item);
		}

		public void Insert(int index, DiagramList item)
		{
			items.Insert(index, item);
			item.owner = this;
			itemAdded?.Invoke(this, new ItemChangeArgs(item, index));
		}

		public void RemoveAt(int index)
		{
			DiagramList item = items[index];
			items.RemoveAt(index);
			item.owner = null;
			itemRemoved?.Invoke(this, new ItemChangeArgs(item, index));
		}

		public bool Remove(DiagramList item)
		{
			int index = items.IndexOf(item);
			if (index < 0)
			{
				return false;
			}
			RemoveAt(index);
			return true;
		}

		/// <summary>
		/// Moves the page at one index to another; the pages between shift by one.
		/// </summary>
		public void Move(int sourceIndex, int targetIndex)
		{
			if (sourceIndex == targetIndex)
			{
				return;
			}
			DiagramList item = items[sourceIndex];
			items.RemoveAt(sourceIndex);
			items.Insert(targetIndex, item);
			itemMoved?.Invoke(this, new ItemMovedArgs(item, sourceIndex, targetIndex));
		}

		/// <summary>
		/// Removes every page, the last first.
		/// </summary>
		public void Clear()
		{
			for (int i = items.Count - 1; i >= 0; i--)
			{
				RemoveAt(i);
			}
		}

		/// <summary>
		/// Whether the page is shown among the tabs; a hidden page stays in the project.
		/// </summary>
		public bool IsShown()
		{
			return shown;
		}

		public void SetShown(bool value)
		{
			if (shown != value)
			{
				shown = value;
				OnChanged();
			}
		}

		/// <summary>
		/// The event raised when the page's name or state changes.
		/// </summary>
		public IDelegateEvent<EventHandler> GetChangedEvent()
		{
			return changed.Publish;
		}

		public void AddItemAdded(LinkHandler handler)
		{
			itemAdded += handler;
		}

		public void RemoveItemAdded(LinkHandler handler)
		{
			itemAdded -= handler;
		}

		public void AddItemRemoved(LinkHandler handler)
		{
			itemRemoved += handler;
		}

		public void RemoveItemRemoved(LinkHandler handler)
		{
			itemRemoved -= handler;
		}

		public void AddItemMoved(PointHandler handler)
		{
			itemMoved += handler;
		}

		public void RemoveItemMoved(PointHandler handler)
		{
			itemMoved -= handler;
		}

		public void AddItemReplaced(ModelChangedHandler handler)
		{
			itemReplaced += handler;
		}

		public void RemoveItemReplaced(ModelChangedHandler handler)
		{
			itemReplaced -= handler;
		}

		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}

		/// <summary>
		/// Releases the page and the pages it holds.
		/// </summary>
		public void Dispose()
		{
			if (!disposed)
			{
				disposed = true;
				info.RemoveChanged(OnInfoChanged);
				foreach (DiagramList item in items)
				{
					item.Dispose();
				}
			}
		}

		public override string ToString()
		{
			return info.GetTitle();
		}

		private void OnInfoChanged(object sender, EventArgs e)
		{
			OnChanged();
		}

		/// <summary>
		/// Tells the page's listeners, and its holder, that the page changed in place.
		/// </summary>
		protected virtual void OnChanged()
		{
			changed.Trigger(this, EventArgs.Empty);
			if (owner != null)
			{
				int index = owner.items.IndexOf(this);
				owner.itemReplaced?.Invoke(owner, new ItemReplacedArgs(this, index));
			}
		}
	}
}
