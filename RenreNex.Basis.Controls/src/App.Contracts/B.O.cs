/*
 * Defines a two-case value, Horizontal or Vertical, held as a 0/1 tag with one shared instance per
 * case, and a list wrapper over items of an IChangeContext type. The list attaches its
 * ChangedHandler to each item's Updated event when the item is added, and detaches it in Remove
 * and Clear, so the list manages those subscriptions. Every change raises Version. The query
 * methods build sequence objects from the current Version, the last index, a region, point or
 * range, and the Horizontal/Vertical value. Added items are placed by RepositionItem, which
 * compares the Completed values of neighbouring items.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

using App.Bases;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace App.Contracts
{
  /// <summary>
  /// Equality, hashing and ordering all reduce to Tag: the hash is the tag itself, and CompareTo
  /// returns the tag difference, so Horizontal compared with Vertical gives 0 - 1 = -1. A non-null
  /// value sorts after null.
  /// </summary>
  [Serializable]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [CompilationMapping(SourceConstructFlags.SumType)]
  public sealed class ItemComparer : IEquatable<ItemComparer>, global::System.Collections.IStructuralEquatable, IComparable<ItemComparer>, IComparable, global::System.Collections.IStructuralComparable
  {
    /// <summary>
    /// 0 for Horizontal and 1 for Vertical. The constructor accepts any int, so IsHorizontal and
    /// IsVertical cover only the instances handed out by the static properties.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int Tag;

    /// <summary>
    /// Shared singletons returned by Horizontal and Vertical, so each property gives the same
    /// object on every call.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly ItemComparer HorizontalInstance = new ItemComparer(0);

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly ItemComparer VerticalInstance = new ItemComparer(1);

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ItemComparer))]
    [DebuggerNonUserCode]
    internal ItemComparer(int aa)
    {
      this.Tag = aa;
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static ItemComparer Horizontal
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      get
      {
        return ItemComparer.HorizontalInstance;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsHorizontal => this.Index == 0;

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static ItemComparer Vertical
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      get
      {
        return ItemComparer.VerticalInstance;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsVertical => this.Index == 1;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public int Index => this.Tag;

    [DebuggerNonUserCode]
    internal object __DebugDisplay()
    {
      // Formats through F# printf with %+0.8A for the DebuggerDisplay attribute on the class.
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ItemComparer, string>>(new PrintfFormat<FSharpFunc<ItemComparer, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
    }

    public override string ToString()
    {
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ItemComparer, string>>(new PrintfFormat<FSharpFunc<ItemComparer, string>, Unit, string, string, ItemComparer>("%+A")).Invoke(this);
    }

    public int CompareTo(ItemComparer obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int tag1 = this.Tag;
          int tag2 = obj.Tag;
          if (tag1 == tag2)
          {
            return 0;
          }
          return tag1 - tag2;
        }
        return 1;
      }
      if (obj != null)
      {
        return -1;
      }
      return 0;
    }

    public int CompareTo(object obj)
    {
      // This is a direct cast, so an argument of another type throws InvalidCastException instead
      // of producing a comparison result.
      return this.CompareTo((ItemComparer)obj);
    }

    public int CompareTo(object obj, global::System.Collections.IComparer comp)
    {
      // The comparer argument is never consulted, so the result matches CompareTo(ItemComparer).
      ItemComparer obj2 = (ItemComparer)obj;
      if (this != null)
      {
        if (obj2 != null)
        {
          int tag1 = this.Tag;
          int tag2 = obj2.Tag;
          if (tag1 == tag2)
          {
            return 0;
          }
          return tag1 - tag2;
        }
        return 1;
      }
      if (obj2 != null)
      {
        return -1;
      }
      return 0;
    }

    public int GetHashCode(global::System.Collections.IEqualityComparer comp)
    {
      if (this != null)
      {
        return this.Tag;
      }
      return 0;
    }

    public override sealed int GetHashCode()
    {
      // Routes through the comparer overload, which ignores the comparer and returns Tag, so
      // Horizontal hashes to 0 and Vertical to 1.
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool EqualsWithComparer(ItemComparer obj, global::System.Collections.IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int a = this.Tag;
          int obj2 = obj.Tag;
          return a == obj2;
        }
        return false;
      }
      return obj == null;
    }

    public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
    {
      ItemComparer aa = this;
      // Any object that is not an ItemComparer, including null, yields false.
      ItemComparer obj2 = obj as ItemComparer;
      if (obj2 != null)
      {
        return aa.EqualsWithComparer(obj2, comp);
      }
      return false;
    }

    public bool Equals(ItemComparer obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int a = this.Tag;
          int obj2 = obj.Tag;
          return a == obj2;
        }
        return false;
      }
      return obj == null;
    }

    public override sealed bool Equals(object obj)
    {
      ItemComparer obj2 = obj as ItemComparer;
      if (obj2 != null)
      {
        return this.Equals(obj2);
      }
      return false;
    }
  }

  [Serializable]
  [CompilationMapping(SourceConstructFlags.ObjectType)]
  public partial class ObservableList<T0> : IBatchCollection<T0>, global::System.Collections.IEnumerable where T0 : IChangeContext
  {
    /// <summary>
    /// Backing store; enumeration, Count, Contains and CopyTo read it directly.
    /// </summary>
    internal List<T0> Items;

    /// <summary>
    /// Incremented on every add, remove, clear and reposition. The query methods hand its value at
    /// call time to the sequences they build.
    /// </summary>
    internal int Version;

    /// <summary>
    /// Subscribed to each item's Updated event in Add, and unsubscribed in Remove and Clear.
    /// </summary>
    internal EventHandler<EventArgs> ChangedHandler;

    global::System.Collections.IEnumerator global::System.Collections.IEnumerable.GetEnumerator()
    {
      return ((global::System.Collections.IEnumerable)this.Items).GetEnumerator();
    }

    bool global::System.Collections.Generic.ICollection<T0>.IsReadOnly => false;

    int global::System.Collections.Generic.ICollection<T0>.Count => this.Items.Count;

    global::System.Collections.Generic.IEnumerator<T0> global::System.Collections.Generic.IEnumerable<T0>.GetEnumerator()
    {
      return ((global::System.Collections.Generic.IEnumerable<T0>)this.Items).GetEnumerator();
    }

    void global::System.Collections.Generic.ICollection<T0>.Add(T0 aa)
    {
      ObservableList<T0> @this = this;
      // The item is appended first so that RepositionItem finds it at the last index. Version
      // rises once here and once more inside RepositionItem, for example from 5 to 7.
      this.Items.Add(aa);
      this.Version = this.Version + 1;
      @this.RepositionItem(this.Items.Count - 1);
      T0 instance = aa;
            instance.Updated().AddHandler(this.ChangedHandler);
    }

    bool global::System.Collections.Generic.ICollection<T0>.Remove(T0 aa)
    {
      // IndexOf uses the list's default equality, so only the first matching entry is detached and
      // removed. When the item is absent, the method returns false and Version stays unchanged.
      int num = this.Items.IndexOf(aa);
      if (num >= 0)
      {
        T0 instance = aa;
                instance.Updated().RemoveHandler(this.ChangedHandler);
        this.Items.RemoveAt(num);
        this.Version = this.Version + 1;
        return true;
      }
      return false;
    }

    void global::System.Collections.Generic.ICollection<T0>.Clear()
    {
      // Every item is detached before the list is emptied, because afterwards the items can no
      // longer be reached. Version rises by one whether the list held many items or none.
      List<T0> list = this.Items;
      List<T0>.Enumerator enumerator = list.GetEnumerator();
      try
      {
        while (enumerator.MoveNext())
        {
          T0 current = enumerator.Current;
          T0 instance = current;
                    instance.Updated().RemoveHandler(this.ChangedHandler);
        }
      }
      finally
      {
        enumerator.Dispose();
      }
      this.Items.Clear();
      this.Version = this.Version + 1;
    }

    bool global::System.Collections.Generic.ICollection<T0>.Contains(T0 aa)
    {
      return this.Items.Contains(aa);
    }

    void global::System.Collections.Generic.ICollection<T0>.CopyTo(T0[] array, int arrayIndex)
    {
      this.Items.CopyTo(array, arrayIndex);
    }

    global::System.Collections.Generic.IEnumerable<T0> IBatchCollection<T0>.Query(Box region, ItemComparer resolution)
    {
      // The current Version and last index are handed to the sequence; on an empty list that index
      // is -1.
      int index = this.Version;
      int num = this.Items.Count - 1;
      return new global::XmlParsing.ClosureAdapters.FilteredSequence<T0>(this, region, resolution, index, num, null, 0, default(T0));
    }

    global::System.Collections.Generic.IEnumerable<T0> IBatchCollection<T0>.Query(Point point, ItemComparer resolution)
    {
      // Same snapshot as the region query, with a point in place of the box.
      int index = this.Version;
      int num = this.Items.Count - 1;
      return new global::XmlParsing.ClosureAdapters.MappedSequence<T0>(this, point, resolution, index, num, null, 0, default(T0));
    }

    global::System.Collections.Generic.IEnumerable<T0> IBatchCollection<T0>.QueryRange(double x, double y, ItemComparer resolution)
    {
      // Same snapshot again, passing the two doubles x and y along with the resolution.
      int index = this.Version;
      int num = this.Items.Count - 1;
      return new global::XmlParsing.ClosureAdapters.RangeSequence<T0>(this, x, y, resolution, index, num, null, 0, default(T0));
    }

    /// <summary>
    /// Looks only at the immediate neighbours. If the item's Completed value is below the next
    /// item's, it calls MoveForward; otherwise, if it is above the previous item's, it calls
    /// MoveBackward; equal values leave it where it is. For a freshly appended item only the second
    /// test can apply, since index + 1 lies past the end.
    /// </summary>
    internal void RepositionItem(int index)
    {
      ObservableList<T0> @this = this;
      if (index < this.Items.Count - 1 && this.Items[index].Completed() < this.Items[index + 1].Completed())
      {
        @this.MoveForward(index);
      }
      else if (index > 0 && this.Items[index].Completed() > this.Items[index - 1].Completed())
      {
        @this.MoveBackward(index);
      }
      // Version rises even when no move was made.
      this.Version = this.Version + 1;
    }
  }
}
