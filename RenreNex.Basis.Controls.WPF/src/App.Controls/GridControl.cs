/*
 * Declares event-argument types, delegates and interfaces for a WPF layer that hosts visual and
 * item views, plus an adapter that keeps a list of view contents in step with a tab host's Items.
 * Each mutating method of the adapter calls host.Attach before placing an item and host.Detach
 * before dropping one. It then changes the backing list and the tab host at the same index, so
 * positions in the two collections match. Reads go only to the backing list. Items placed in the
 * tab host are cast to ItemViewBase so that their Element can be shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.FSharp.Core;
using App.Controls.Items;

namespace App.Controls
{
    [Serializable]
    public class RenderHook
    {
        /// <summary>
        /// F# function value that takes a Canvas and returns an IDisposable, the same shape as the
        /// RenderCallback delegate.
        /// </summary>
        internal FSharpFunc<Canvas, IDisposable> renderFactory;
    }

    public interface IVisualSource
    {
        global::Visuals.VisualItem Callback { get; }
    }

    [Serializable]
    public class SourceChangedEventArgs : EventArgs
    {
        internal IVisualSource source;
    }

    [Serializable]
    public class SourcesChangedEventArgs : EventArgs
    {
        internal IEnumerable<IVisualSource> sources;
    }

    [Serializable]
    public class RoutedChangeEventArgs : EventArgs
    {
        internal RoutedEventArgs routedArgs;
    }

    public interface INamedChangeSource
    {
        string Name { get; }

        IObservable<EventArgs> Changes { get; }
    }

    [Serializable]
    public delegate IDisposable RenderCallback(Canvas canvas);

    public interface IItemObserver
    {
        void Attach(RoutedChangeEventArgs e);

        void Detach(RoutedChangeEventArgs e);

        void Attach(ItemEventArgs e);

        void Detach(ItemEventArgs e);

        void Reset(ItemEventArgs e);

        void Reset(RoutedChangeEventArgs e);

        void Refresh(RoutedChangeEventArgs e);

        void Attach(KeyPressEventArgs e);

        void Detach(KeyPressEventArgs e);
    }

    public interface IVisualHost
    {
        IVisualSource Visual { get; }
    }

    [Serializable]
    public delegate void SourceChangedHandler(object sender, SourceChangedEventArgs e);

    [Serializable]
    public delegate void SourcesChangedHandler(object sender, SourcesChangedEventArgs e);

    [Serializable]
    public partial class VisualEnumerator : IEnumerator<IVisualSource>, IEnumerator, IDisposable
    {
        /// <summary>
        /// Walks VisualItem values, while the enclosing class enumerates them as IVisualSource.
        /// </summary>
        internal IEnumerator<global::Visuals.VisualItem> enumerator;
    }

    public interface IItemView
    {
        UIElement Element { get; }

        INamedChangeSource Source { get; }

        ICommand EditCommand { get; }

        ICommand DeleteCommand { get; }

        ICommand MoveUpCommand { get; }

        ICommand MoveDownCommand { get; }

        ICommand SelectCommand { get; }
    }
}

namespace App.Controls.Items
{
    [Serializable]
    public class KeyPressEventArgs : App.Controls.RoutedChangeEventArgs
    {
        /// <summary>
        /// Holds the WPF key event next to the routed arguments inherited from
        /// RoutedChangeEventArgs.
        /// </summary>
        internal KeyEventArgs keyArgs;
    }

    /// <summary>
    /// Every IItemView member is abstract here; the adapter below casts view contents to this type
    /// to reach Element.
    /// </summary>
    [Serializable]
    public abstract class ItemViewBase : App.Controls.IItemView
    {
        public abstract UIElement Element { get; }

        public abstract App.Controls.INamedChangeSource Source { get; }

        public abstract ICommand EditCommand { get; }

        public abstract ICommand DeleteCommand { get; }

        public abstract ICommand MoveUpCommand { get; }

        public abstract ICommand MoveDownCommand { get; }

        public abstract ICommand SelectCommand { get; }
    }
}

namespace App.Controls
{
    internal static partial class ItemCollectionHost
    {
        [Serializable]
        internal sealed partial class ItemCollectionAdapter : MouseLeftUpUnsubscriber
        {
            /// <summary>
            /// Counts only the backing list; the tab host is expected to hold the same number of
            /// elements.
            /// </summary>
            public override int Count
            {
                get { return items.Count; }
            }

            public override global::Tabs.IViewContent GetAt(int index)
            {
                return items[index];
            }

            public override void SetAt(int index, global::Tabs.IViewContent value)
            {
                global::Tabs.IViewContent old = items[index];
                // Assigning the instance already at that slot does nothing, so the host never sees
                // a Detach and Attach pair for an unchanged item.
                if (!object.ReferenceEquals(value, old))
                {
                    host.Detach(old);
                    host.Attach(value);
                    items[index] = value;
                    // The tab host stores the view's Element rather than the content itself, at
                    // the same index as the backing list.
                    host.tabHost.Items[index] = ((ItemViewBase)value).Element;
                }
            }

            public override void Add(global::Tabs.IViewContent item)
            {
                // Attach runs before either collection changes; appending to both keeps indices
                // aligned, e.g. with three items the new one lands at index 3 in each.
                host.Attach(item);
                items.Add(item);
                host.tabHost.Items.Add(((ItemViewBase)item).Element);
            }

            public override void InsertAt(int index, global::Tabs.IViewContent item)
            {
                host.Attach(item);
                // Inserts at the same index in both collections, shifting later items by one in
                // each.
                items.Insert(index, item);
                host.tabHost.Items.Insert(index, ((ItemViewBase)item).Element);
            }

            public override bool Remove(global::Tabs.IViewContent item)
            {
                // Only the first matching occurrence is found and removed; an absent item returns
                // false without detaching anything.
                int index = items.IndexOf(item);
                if (index >= 0)
                {
                    RemoveAt(index);
                    return true;
                }
                return false;
            }

            public override void RemoveAt(int index)
            {
                // The item is read before removal so that it can be detached; both collections
                // then drop the same index.
                global::Tabs.IViewContent item = items[index];
                host.Detach(item);
                items.RemoveAt(index);
                host.tabHost.Items.RemoveAt(index);
            }

            public override void Clear()
            {
                // Every item is detached while the list is still intact, and only then are both
                // collections cleared.
                foreach (global::Tabs.IViewContent item in items)
                {
                    host.Detach(item);
                }
                items.Clear();
                host.tabHost.Items.Clear();
            }

            public override bool Contains(global::Tabs.IViewContent item)
            {
                return items.Contains(item);
            }

            public override int IndexOf(global::Tabs.IViewContent item)
            {
                return items.IndexOf(item);
            }

            public override void CopyTo(global::Tabs.IViewContent[] array, int arrayIndex)
            {
                // Copies from the backing list, so the array receives view contents, not tab
                // elements.
                items.CopyTo(array, arrayIndex);
            }

            public override IEnumerator<global::Tabs.IViewContent> GetEnumerator()
            {
                // Enumerates the backing list itself; changing the adapter during enumeration
                // changes that list.
                return items.GetEnumerator();
            }
        }
    }
}
