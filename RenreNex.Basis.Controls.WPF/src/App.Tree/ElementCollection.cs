/*
 * Keeps an ordered list of UI elements without duplicates and raises ElementAdded or
 * ElementRemoved whenever an element enters or leaves it, including through indexer replacement
 * and Clear. An optional exclusive element can be set; while it is non-null, only that element
 * stays enabled and the others are disabled, and every removed element is re-enabled. A window
 * added to the list is removed when it closes, because OnElementAdded subscribes to its Closed
 * event and OnElementRemoved unsubscribes again.
 */
using System;
namespace App.Tree;

public class ElementCollection : System.Collections.ICollection
{
    public SeriesChangedHandler? ElementAdded;
    public SeriesChangedHandler? ElementRemoved;
    private System.Windows.UIElement? activeElement;
    /// <summary>
    /// Backing delegate for ExclusiveChanging, invoked before the exclusive element is replaced.
    /// </summary>
    private EventHandler? compositionChanged;
    private EventHandler? activeChanged;
    private System.Collections.IList items = new System.Collections.ArrayList();
    public bool IsSynchronized => items.IsSynchronized;
    public object SyncRoot => items.SyncRoot;
    public int Count => items.Count;
    public bool ContainsElement(System.Windows.UIElement element)
    {
        return items.Contains(element);
    }
    public int IndexOfElement(System.Windows.UIElement element)
    {
        return items.IndexOf(element);
    }
    public System.Windows.UIElement this[int index]
    {
        get => (System.Windows.UIElement) items[index]!;
        set
        {
            var oldElement = (System.Windows.UIElement) items[index]!;
            // Assigning the element already at that index raises no events; otherwise the old
            // element is re-enabled and unsubscribed before the new one is announced.
            if (oldElement != value)
            {
                items[index] = value;
                OnElementRemoved(oldElement);
                OnElementAdded(value);
            }
        }
    }
    public int AddElement(System.Windows.UIElement element)
    {
        // An element already in the list is not added again; its existing index is returned and no
        // event fires.
        var index = items.IndexOf(element);
        if (index < 0)
        {
            index = items.Add(element);
            OnElementAdded(element);
        }
        return index;
    }
    public void RemoveElement(System.Windows.UIElement element)
    {
        var index = items.IndexOf(element);
        if (index >= 0)
        {
            items.RemoveAt(index);
            OnElementRemoved(element);
        }
    }
    public void Clear()
    {
        // Walks backwards so RemoveAt does not shift the indexes still to be visited; the i <
        // Count check covers ElementRemoved handlers that shrink the list during the loop.
        for (var i = items.Count - 1; i >= 0; i--)
        {
            if (i < items.Count)
            {
                var element = (System.Windows.UIElement) items[i]!;
                items.RemoveAt(i);
                OnElementRemoved(element);
            }
        }
    }
    public void CopyTo(System.Array array, int index)
    {
        items.CopyTo(array, index);
    }
    public System.Collections.IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }
    protected virtual void OnElementAdded(System.Windows.UIElement element)
    {
        if (element is System.Windows.Window window)
        {
            window.Closed += windowClosedHandler;
        }
        // Example: with ExclusiveElement set to window A, adding window B disables B; with no
        // exclusive element, every added element is enabled.
        element.IsEnabled = activeElement is null || activeElement == element;
        if (ElementAdded is not null)
        {
            ElementAdded(this, new ElementEventArgs(element));
        }
    }
    protected virtual void OnElementRemoved(System.Windows.UIElement element)
    {
        if (element is System.Windows.Window window)
        {
            window.Closed -= windowClosedHandler;
        }
        element.IsEnabled = true;
        if (ElementRemoved is not null)
        {
            ElementRemoved(this, new ElementEventArgs(element));
        }
    }
    private void windowClosedHandler(object? sender, EventArgs e)
    {
        // Raised by a closed window, so the window leaves the list and fires ElementRemoved.
        RemoveElement((System.Windows.UIElement) sender!);
    }
    public System.Windows.UIElement? ExclusiveElement
    {
        get => activeElement;
        set {
            // OnExclusiveChanging runs while the old value is still stored, so its handlers can
            // read the previous exclusive element.
            if (activeElement != value)
            {
                OnExclusiveChanging();
                activeElement = value;
                OnExclusiveChanged();
            }
        }
    }
    public event EventHandler ExclusiveChanging
    {
        add => compositionChanged += value;
        remove => compositionChanged -= value;
    }
    public event EventHandler ExclusiveChanged
    {
        add => activeChanged += value;
        remove => activeChanged -= value;
    }
    protected virtual void OnExclusiveChanging()
    {
        if (compositionChanged is not null)
        {
            compositionChanged(this, System.EventArgs.Empty);
        }
    }
    protected virtual void OnExclusiveChanged()
    {
        // Re-applies the enable rule to every element, so clearing the exclusive element with null
        // re-enables all of them.
        foreach (System.Windows.UIElement element in items)
        {
            element.IsEnabled = activeElement is null || activeElement == element;
        }
        if (activeChanged is not null)
        {
            activeChanged(this, System.EventArgs.Empty);
        }
    }
}
