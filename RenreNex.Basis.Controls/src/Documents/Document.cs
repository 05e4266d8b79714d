using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Documents
{
  /// <summary>
  /// A document of the editor: its entries, the selected, open and removed entries, and the log of
  /// its changes, grouped in updates that can be ended or cancelled.
  /// </summary>
  public class Document : EventSource
  {
    internal string name;
    internal EntryCollection entries;
    internal EntrySet selection;
    internal EntrySet openEntries;
    internal EntrySet removedEntries;
    internal ChangeLog changes;
    internal Trackers.Tracker tracker;
    internal bool modified;

    public Document(string name)
    {
      this.name = name;
      this.entries = new EntryCollection(this);
      this.selection = new EntrySet(this);
      this.openEntries = new EntrySet(this);
      this.removedEntries = new EntrySet(this);
      this.changes = new ChangeLog();
      this.tracker = new Trackers.Tracker(this);
    }

    /// <summary>
    /// Gets the entries of the document.
    /// </summary>
    public ICollection<EntryBase> Entries()
    {
      return this.entries;
    }

    /// <summary>
    /// Gets the selected entries.
    /// </summary>
    public EntrySet Selection()
    {
      return this.selection;
    }

    /// <summary>
    /// Gets the open entries.
    /// </summary>
    public EntrySet OpenEntries()
    {
      return this.openEntries;
    }

    /// <summary>
    /// Gets the entries that were taken out of the document and can be put back.
    /// </summary>
    public EntrySet RemovedEntries()
    {
      return this.removedEntries;
    }

    /// <summary>
    /// Gets the tracker of the modifications.
    /// </summary>
    public object Tracker()
    {
      return this.tracker;
    }

    /// <summary>
    /// Gets the log of the changes.
    /// </summary>
    public ChangeLog Changes()
    {
      return this.changes;
    }

    public IEvent<Models.ChangeDelegate, Models.StateChange> RemovedEntryAdded()
    {
      return this.removedEntries.addedEvent.Publish;
    }

    public IEvent<Models.ChangeDelegate, Models.StateChange> RemovedEntryRemoved()
    {
      return this.removedEntries.removedEvent.Publish;
    }

    public IEvent<Models.ChangeDelegate, Models.StateChange> SelectionAdded()
    {
      return this.selection.addedEvent.Publish;
    }

    public IEvent<Models.ChangeDelegate, Models.StateChange> SelectionRemoved()
    {
      return this.selection.removedEvent.Publish;
    }

    public void SetModified(bool value)
    {
      this.modified = value;
    }

    /// <summary>
    /// Opens an update group: the changes until EndUpdate or CancelUpdate make one change.
    /// </summary>
    public void BeginUpdate(string title)
    {
      this.changes.Begin(title);
    }

    public void EndUpdate()
    {
      this.changes.End();
      this.modified = true;
    }

    /// <summary>
    /// Undoes the changes of the open update group, last first, and closes it.
    /// </summary>
    public void CancelUpdate()
    {
      this.changes.Cancel();
    }

    /// <summary>
    /// The entries of a document. An entry joins one document at a time.
    /// </summary>
    internal sealed class EntryCollection : ICollection<EntryBase>
    {
      internal Document owner;
      internal List<EntryBase> items = new List<EntryBase>();

      internal EntryCollection(Document owner)
      {
        this.owner = owner;
      }

      public int Count
      {
        get { return this.items.Count; }
      }

      public bool IsReadOnly
      {
        get { return false; }
      }

      public void Add(EntryBase entry)
      {
        if (entry.document != null)
          {
            entry.document.Value.Entries().Remove(entry);
          }

        this.items.Add(entry);
        entry.document = FSharpOption<Document>.Some(this.owner);
        this.owner.changes.Record(() => this.Remove(entry));
        this.owner.RaiseItemsChanged();
        entry.enabledEvent.Trigger(entry, EventArgs.Empty);
      }

      public bool Remove(EntryBase entry)
      {
        if (!this.items.Contains(entry))
          {
            return false;
          }

        entry.SetSelected(false);
        this.owner.openEntries.Remove(entry);
        this.items.Remove(entry);
        entry.document = null;
        this.owner.changes.Record(() => this.Add(entry));
        this.owner.RaiseItemsChanged();
        entry.disabledEvent.Trigger(entry, EventArgs.Empty);
        return true;
      }

      public void Clear()
      {
        foreach (EntryBase entry in this.items.ToArray())
          {
            this.Remove(entry);
          }
      }

      public bool Contains(EntryBase entry)
      {
        return this.items.Contains(entry);
      }

      public void CopyTo(EntryBase[] array, int index)
      {
        this.items.CopyTo(array, index);
      }

      public IEnumerator<EntryBase> GetEnumerator()
      {
        return this.items.GetEnumerator();
      }

      IEnumerator IEnumerable.GetEnumerator()
      {
        return this.items.GetEnumerator();
      }
    }
  }
}
