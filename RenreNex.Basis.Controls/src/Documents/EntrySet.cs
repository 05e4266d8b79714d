using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Documents
{
  /// <summary>
  /// A set of entries of one document, such as its selection, its open entries or the entries
  /// taken out of it.
  /// </summary>
  public class EntrySet : IEnumerable<EntryBase>
  {
    internal Document owner;
    internal List<EntryBase> items = new List<EntryBase>();
    internal FSharpEvent<Models.ChangeDelegate, Models.StateChange> addedEvent = new FSharpEvent<Models.ChangeDelegate, Models.StateChange>();
    internal FSharpEvent<Models.ChangeDelegate, Models.StateChange> removedEvent = new FSharpEvent<Models.ChangeDelegate, Models.StateChange>();

    internal EntrySet(Document owner)
    {
      this.owner = owner;
    }

    /// <summary>
    /// Gets the number of entries.
    /// </summary>
    public int Count()
    {
      return this.items.Count;
    }

    /// <summary>
    /// Empties the set.
    /// </summary>
    public void Clear()
    {
      foreach (EntryBase entry in this.items.ToArray())
        {
          if (ReferenceEquals(this, this.owner.selection))
            {
              entry.SetSelected(false);
            }
          else
            {
              this.Remove(entry);
            }
        }
    }

    /// <summary>
    /// Takes the entries of the set out of the document and keeps them among its removed entries.
    /// </summary>
    public void RemoveFromDocument()
    {
      this.owner.BeginUpdate("Remove");
      foreach (EntryBase entry in this.items.ToArray())
        {
          this.owner.Entries().Remove(entry);
          this.owner.RemovedEntries().Add(entry);
        }
      this.owner.EndUpdate();
    }

    /// <summary>
    /// Puts the entries of the set back into the document.
    /// </summary>
    public void RestoreToDocument()
    {
      this.owner.BeginUpdate("Restore");
      foreach (EntryBase entry in this.items.ToArray())
        {
          this.Remove(entry);
          this.owner.Entries().Add(entry);
        }
      this.owner.EndUpdate();
    }

    public bool Contains(EntryBase entry)
    {
      return this.items.Contains(entry);
    }

    internal void Add(EntryBase entry)
    {
      if (!this.items.Contains(entry))
        {
          this.items.Add(entry);
          this.addedEvent.Trigger(this, new Models.StateChange(entry));
        }
    }

    internal void Remove(EntryBase entry)
    {
      if (this.items.Remove(entry))
        {
          this.removedEvent.Trigger(this, new Models.StateChange(entry));
        }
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
