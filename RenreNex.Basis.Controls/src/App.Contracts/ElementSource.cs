using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using XmlParsing;

namespace App.Contracts {
/// <summary>
/// The base abstract class for a collection of model tokens.
/// </summary>
[Serializable]
[AbstractClass]
[CompilationMapping(SourceConstructFlags.ObjectType)]
public abstract partial class ElementSource<T> : ICollection<T>
    where T : class
{
    /// <summary>
    /// Get the enumerator.
    /// </summary>
    internal IEnumerable<T> CreateEnumerable() {
        // The version is read here, when the sequence is created, and handed to the generator
        // together with this collection.
        int _step = version;
        ElementSource<T> _self = this;
        int _idx = _step;
        T empty = (default(T));
        return new SequenceHelpers.SequenceGenerator<T>(_self,_idx,null,0,empty);

    }

    /// <summary>
    /// Remove all model entities.
    /// </summary>
    public void RemoveAll() {
        ElementSource<T> _self = this;
        // Each pass removes the current head, and the loop ends only once first becomes null. If
        // RemoveItem ever left the head in place, this would never finish.
        while (_self.first != null) {
            _self.RemoveItem(OptionModule.GetValue<T>(_self.first));
        }
    }

    /// <summary>
    /// Determine whether the collection contains the specified model token.
    /// </summary>
    public bool ContainsValue(T item) {
        // A token counts as present only when FindNode returns a node.
        return this.FindNode(item) != null;

    }

    /// <summary>
    /// Get the number of model tokens in the collection.
    /// </summary>
    public int Size {
        get {
            return count;
        }
    }

    /// <summary>
    /// Return whether the collection is readonly.
    /// </summary>
    public bool IsReadOnly {
        get {
            return false;
        }
    }

    /// <summary>
    /// Copy all model tokens to the specified array.
    /// </summary>
    public void CopyItemsTo(T[] array, int arrayIndex) {
        // Tokens are visited in enumeration order with their zero-based position. The setter is
        // given the target array and the start index.
        SeqModule.IterateIndexed<T>(new SequenceHelpers.ArraySetter<T>(array,arrayIndex), this);
    }

    /// <summary>
    /// Implement the interface.
    /// </summary>
    IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        ElementSource<T> _self = this;
        // Both enumerators come from CreateEnumerable, so generic and non-generic enumeration
        // yield the same sequence.
        return ((System.Collections.IEnumerable) _self.CreateEnumerable()).GetEnumerator();

    }

    /// <summary>
    /// Implement the interface.
    /// </summary>
    IEnumerator<T> System.Collections.Generic.IEnumerable<T>.GetEnumerator() {
        ElementSource<T> _self = this;
        return _self.CreateEnumerable().GetEnumerator();

    }

    /// <summary>
    /// Implement the interface.
    /// </summary>
    bool ICollection<T>.IsReadOnly {
        get {
            // Always false, so Add, Remove and Clear are always permitted.
            return false;
        }
    }

    /// <summary>
    /// Implement the interface.
    /// </summary>
    int ICollection<T>.Count {
        get {
            return count;
        }
    }

    /// <summary>
    /// Implement the interface.
    /// </summary>
    void ICollection<T>.Add(T item) {
        ElementSource<T> _self = this;
        _self.AddItem(item);
    }

    /// <summary>
    /// Implement the interface.
    /// </summary>
    bool ICollection<T>.Remove(T item) {
        ElementSource<T> _self = this;
        return _self.RemoveItem(item);
    }

    /// <summary>
    /// Implement the interface.
    /// </summary>
    bool ICollection<T>.Contains(T item) {
        return this.FindNode(item) != null;

    }

    /// <summary>
    /// Implement the interface.
    /// </summary>
    void ICollection<T>.Clear() {
        ElementSource<T> _self = this;
        // Clearing goes through RemoveAll, so every token is removed individually by RemoveItem.
        _self.RemoveAll();
    }

    /// <summary>
    /// Implement the interface.
    /// </summary>
    void ICollection<T>.CopyTo(T[] array, int arrayIndex) {
        ElementSource<T> _self = this;
        _self.CopyItemsTo(array,arrayIndex);
    }
}

}
