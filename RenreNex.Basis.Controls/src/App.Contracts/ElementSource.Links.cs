using System;
using Microsoft.FSharp.Core;

namespace App.Contracts {
/// <summary>
/// The links of the collection: the tokens themselves keep the next and previous token and the
/// mark that they belong to the collection, through the accessors a subclass gives.
/// </summary>
public abstract partial class ElementSource<T> {
    internal FSharpOption<T> first;

    internal FSharpOption<T> last;

    internal int count;

    internal int version;

    /// <summary>
    /// The token after the specified one.
    /// </summary>
    public abstract FSharpOption<T> GetFirst(T me);

    /// <summary>
    /// The token before the specified one.
    /// </summary>
    public abstract FSharpOption<T> GetSecond(T me);

    /// <summary>
    /// Some when the token belongs to this collection.
    /// </summary>
    public abstract FSharpOption<Unit> GetSiblingLink(T me);

    public abstract void SetFirst(T me, FSharpOption<T> value);

    public abstract void SetSecond(T me, FSharpOption<T> value);

    public abstract void SetSiblingLink(T me, FSharpOption<Unit> value);

    /// <summary>
    /// The first token, or None for an empty collection.
    /// </summary>
    public FSharpOption<T> First() {
        return first;
    }

    /// <summary>
    /// Returns the token when it belongs to the collection, else null.
    /// </summary>
    internal T FindNode(T item) {
        if (item != null && this.GetSiblingLink(item) != null) {
            return item;
        }
        return null;
    }

    /// <summary>
    /// Append the token at the end. A token that already belongs to a collection of this kind
    /// cannot be added twice.
    /// </summary>
    public void AddItem(T item) {
        if (item == null) {
            throw new ArgumentNullException("item");
        }
        if (this.GetSiblingLink(item) != null) {
            throw new InvalidOperationException("The token already belongs to the collection");
        }
        this.SetSiblingLink(item, FSharpOption<Unit>.Some(null));
        this.SetFirst(item, null);
        this.SetSecond(item, last);
        if (last != null) {
            this.SetFirst(last.Value, FSharpOption<T>.Some(item));
        } else {
            first = FSharpOption<T>.Some(item);
        }
        last = FSharpOption<T>.Some(item);
        count++;
        version++;
    }

    /// <summary>
    /// Remove the token; false when it does not belong to the collection.
    /// </summary>
    public bool RemoveItem(T item) {
        if (this.FindNode(item) == null) {
            return false;
        }
        FSharpOption<T> next = this.GetFirst(item);
        FSharpOption<T> previous = this.GetSecond(item);
        if (previous != null) {
            this.SetFirst(previous.Value, next);
        } else {
            first = next;
        }
        if (next != null) {
            this.SetSecond(next.Value, previous);
        } else {
            last = previous;
        }
        this.SetFirst(item, null);
        this.SetSecond(item, null);
        this.SetSiblingLink(item, null);
        count--;
        version++;
        return true;
    }
}
}
