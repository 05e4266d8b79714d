/*
 * Keeps T0 items in a SpatialStores.ItemStore and records membership on each item itself. Adding
 * wraps the item in an ObservedItem, writes the item under itemKey and the wrapper under
 * wrapperKey into the item's Source() dictionary, then hands the wrapper to the store. Contains
 * and Remove read those keys instead of searching the store. Enumeration walks the store's
 * wrappers and reads each item back through itemKey. Box and point queries build store query
 * objects from their arguments and wrap the hits the same way.
 */
using System;
using App.Bases;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace App.Contracts
{
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    [Serializable]
    [Class]
    public class KeyedCollection<T0> : IBatchCollection<T0>, System.Collections.IEnumerable where T0 : IChangeContext
    {
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new ChangeSink<T0>(this.store.GetEnumerator(), this.itemKey);
        }

        bool System.Collections.Generic.ICollection<T0>.IsReadOnly
        {
            get
            {
                return false;
            }
        }

        int System.Collections.Generic.ICollection<T0>.Count
        {
            get
            {
                // Count comes from the store while Contains reads the item's dictionary; the two
                // agree as long as items enter and leave only through this class.
                return this.store.Count;
            }
        }

        System.Collections.Generic.IEnumerator<T0> System.Collections.Generic.IEnumerable<T0>.GetEnumerator()
        {
            return new ChangeSink<T0>(this.store.GetEnumerator(), this.itemKey);
        }

        void System.Collections.Generic.ICollection<T0>.Add(T0 item)
        {
            // The wrapper is created before any key is written so it can be stored under
            // wrapperKey. IDictionary.Add throws on an existing key, so adding an item that
            // already carries itemKey fails before the store is touched.
            ObservedItem<T0> observed = new ObservedItem<T0>(item);
            {
                T0 target = item;
                target.Source().Add(this.itemKey, item);
            }
            {
                T0 target = item;
                target.Source().Add(this.wrapperKey, observed);
            }
            // Forwarding starts and the wrapper reaches the store only after both keys are in
            // place, so enumeration can read the item back through itemKey.
            observed.b();
            this.store.a(observed);
            return;
        }

        bool System.Collections.Generic.ICollection<T0>.Remove(T0 item)
        {
            T0 probe = item;
            // An item without itemKey counts as absent, and Remove returns false without touching
            // the store or the item.
            bool contained = probe.Source().Contains(this.itemKey);
            if (contained)
            {
                ObservedItem<T0> observed;
                {
                    T0 entry = item;
                    object wrapper = entry.Source()[this.wrapperKey];
                    observed = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<ObservedItem<T0>>(wrapper);
                }
                // C() runs before the keys are dropped, so removal handlers that read the
                // wrapper's dictionary still find both entries.
                observed.C();
                {
                    T0 entry = item;
                    entry.Source().Remove(this.itemKey);
                }
                {
                    T0 entry = item;
                    entry.Source().Remove(this.wrapperKey);
                }
                this.store.B(observed);
                return true;
            }
            return false;
        }

        void System.Collections.Generic.ICollection<T0>.Clear()
        {
            // Snapshots the items into an array first, so the removals that follow do not run
            // while the store is being enumerated.
            T0[] items;
            {
                System.Collections.Generic.IEnumerable<T0> all = this;
                items = SeqModule.ToArray(all);
            }
            ((IBatchCollection<T0>)this).ReplaceAll(items);
        }

        bool System.Collections.Generic.ICollection<T0>.Contains(T0 item)
        {
            {
                T0 probe = item;
                return probe.Source().Contains(this.itemKey);
            }
        }

        void System.Collections.Generic.ICollection<T0>.CopyTo(T0[] array, int index)
        {
            T0[] items;
            {
                System.Collections.Generic.IEnumerable<T0> all = this;
                items = SeqModule.ToArray(all);
            }
            // Array.CopyTo throws when the target array is too short from index onward.
            items.CopyTo(array, index);
        }

        System.Collections.Generic.IEnumerable<T0> IBatchCollection<T0>.Query(Box box, ItemComparer comparer)
        {
            // The area query takes the box's x, y, width and height values in that order.
            var area = new Matcher(box.XValue, box.YValue, box.WidthValue, box.HeightValue);
            // An ItemComparer with Index 1 selects EdgeKind.unboxed; any other index selects
            // boxed.
            var kind = comparer.Index == 1 ? ElementSource.EdgeKind.unboxed : ElementSource.EdgeKind.boxed;
            var found = this.store.A(area, kind);
            // Hits are wrapped so that enumerating them yields the T0 items read through itemKey
            // rather than the wrappers.
            return new KeyedEnumerable<T0>(found, this.itemKey);
        }

        System.Collections.Generic.IEnumerable<T0> IBatchCollection<T0>.Query(Point point, ItemComparer comparer)
        {
            var location = new ElementSource(point.XValue, point.YValue);
            var kind = comparer.Index == 1 ? ElementSource.EdgeKind.unboxed : ElementSource.EdgeKind.boxed;
            var found = this.store.A(location, kind);
            return new KeyedEnumerable<T0>(found, this.itemKey);
        }

        System.Collections.Generic.IEnumerable<T0> IBatchCollection<T0>.QueryRange(double x, double y, ItemComparer comparer)
        {
            // A range query is just a point query at (x, y).
            return ((IBatchCollection<T0>)this).Query(new Point(x, y), comparer);
        }

        void IBatchCollection<T0>.AddRange(System.Collections.Generic.IEnumerable<T0> items)
        {
            // Adds one item at a time, so if an Add throws midway, the items before it stay added.
            foreach (T0 item in items)
            {
                ((System.Collections.Generic.ICollection<T0>)this).Add(item);
            }
        }

        /// <summary>
        /// Takes the given items out of the collection; items it does not hold are passed over.
        /// </summary>
        void IBatchCollection<T0>.ReplaceAll(System.Collections.Generic.IEnumerable<T0> items)
        {
            // Each item goes through Remove, so every item actually held raises its wrapper's
            // removal event in turn.
            foreach (T0 item in items)
            {
                ((System.Collections.Generic.ICollection<T0>)this).Remove(item);
            }
        }

        /// <summary>
        /// Keys under which each item's Source() dictionary holds its wrapper and the item. If they
        /// were equal, the second IDictionary.Add in Add would find the key already taken.
        /// </summary>
        internal object wrapperKey;
        internal object itemKey;
        /// <summary>
        /// Holds the ObservedItem wrappers, and Count and enumeration are taken from it.
        /// </summary>
        internal SpatialStores.ItemStore store;
    }
}
