/*
 * Wraps a list and raises an F# event after each change, with the changed item as payload. The
 * list is already updated when handlers run. Setting by index reports the old item as removed,
 * then the new item as replaced and added, so listeners of Added and Removed alone see a
 * replacement as a removal plus an addition. Clear reports each old item as removed, then raises
 * one cleared event with a null payload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Handles;
using Microsoft.FSharp.Control;

namespace Interaction
{
  /// <summary>
  /// A list store: each change is reported after it is made, with the item as payload.
  /// </summary>
  public class ListStore<T> : IStore<T>
  {
    internal List<T> items = new List<T>();
    internal FSharpEvent<EventHandler<EventInfo>, EventInfo> addedEvent = new FSharpEvent<EventHandler<EventInfo>, EventInfo>();
    internal FSharpEvent<EventHandler<EventInfo>, EventInfo> removedEvent = new FSharpEvent<EventHandler<EventInfo>, EventInfo>();
    internal FSharpEvent<EventHandler<EventInfo>, EventInfo> replacedEvent = new FSharpEvent<EventHandler<EventInfo>, EventInfo>();
    internal FSharpEvent<EventHandler<EventInfo>, EventInfo> clearedEvent = new FSharpEvent<EventHandler<EventInfo>, EventInfo>();

    /// <summary>
    /// Returns the live list, not a copy, so enumerating it while a handler changes the store
    /// throws.
    /// </summary>
    public IEnumerable Entries
    {
      get { return this.items; }
    }

    public IEvent<EventHandler<EventInfo>, EventInfo> Added
    {
      get { return this.addedEvent.Publish; }
    }

    public IEvent<EventHandler<EventInfo>, EventInfo> Removed
    {
      get { return this.removedEvent.Publish; }
    }

    public IEvent<EventHandler<EventInfo>, EventInfo> Replaced
    {
      get { return this.replacedEvent.Publish; }
    }

    public IEvent<EventHandler<EventInfo>, EventInfo> Cleared
    {
      get { return this.clearedEvent.Publish; }
    }

    public T this[int index]
    {
      get { return this.items[index]; }
      set
      {
        // An index out of range throws here, before the list changes or any event is raised.
        T old = this.items[index];
        this.items[index] = value;
        this.removedEvent.Trigger(this, new EventInfo(old));
        this.replacedEvent.Trigger(this, new EventInfo(value));
        this.addedEvent.Trigger(this, new EventInfo(value));
      }
    }

    public int Count
    {
      get { return this.items.Count; }
    }

    public bool IsReadOnly
    {
      get { return false; }
    }

    public void Add(T item)
    {
      this.items.Add(item);
      this.addedEvent.Trigger(this, new EventInfo(item));
    }

    public void Insert(int index, T item)
    {
      this.items.Insert(index, item);
      // No index is reported, so listeners cannot tell an insert from an Add.
      this.addedEvent.Trigger(this, new EventInfo(item));
    }

    public bool Remove(T item)
    {
      // List.Remove deletes only the first equal item; when nothing matches, no event is raised.
      if (!this.items.Remove(item))
        {
          return false;
        }

      this.removedEvent.Trigger(this, new EventInfo(item));
      return true;
    }

    public void RemoveAt(int index)
    {
      // Removal goes by value, so with duplicates the first equal item is taken: for [a, b, a],
      // RemoveAt(2) removes the a at index 0.
      this.Remove(this.items[index]);
    }

    /// <summary>
    /// Each item is reported removed before the clearing itself is reported.
    /// </summary>
    public void Clear()
    {
      // The snapshot lets each removal be reported after the list is already empty.
      T[] old = this.items.ToArray();
      this.items.Clear();
      foreach (T item in old)
        {
          this.removedEvent.Trigger(this, new EventInfo(item));
        }

      this.clearedEvent.Trigger(this, new EventInfo(null));
    }

    public bool Contains(T item)
    {
      return this.items.Contains(item);
    }

    public int IndexOf(T item)
    {
      return this.items.IndexOf(item);
    }

    public void CopyTo(T[] array, int index)
    {
      this.items.CopyTo(array, index);
    }

    public IEnumerator<T> GetEnumerator()
    {
      return this.items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.items.GetEnumerator();
    }
  }
}
