/*
 * Keeps item entries grouped by scope path. entries maps each path to a HybridDictionary holding
 * each entry as both key and value, and entryCount counts entries across all groups. Each
 * ItemEntry files itself under its Path() when it is added or activated, and removes itself when
 * it is removed or deactivated. Each entry owns an ItemEntryWatcher whose key events set it
 * resolved or unresolved. ItemStoreEnumerator walks every entry of every group.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using App.Queries;
using Elements;
using Hosting;
using Keys;
using Models;
using Runtime;

namespace App.Trees
{
    public abstract partial class ItemNodeBase : ElementNodeBase
    {
        protected ItemNodeBase(HostContext context, INode node)
            : base(context, node)
        {
        }

        protected partial class MultiValueStore : SharedNodeBase.SharedSegment
        {
            /// <summary>
            /// Returns the first entry of the path's group in dictionary order, or with activeOnly
            /// the first entry whose state is Resolved. It returns null when the path has no group
            /// or no entry qualifies.
            /// </summary>
            private object FindEntry(object key, bool activeOnly)
            {
                IDictionary values = (IDictionary)entries[key];
                if (values == null)
                {
                    return null;
                }
                IDictionaryEnumerator enumerator = values.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    if (!activeOnly)
                    {
                        return enumerator.Value;
                    }
                    if (((ItemEntry)enumerator.Value).IsActive)
                    {
                        return enumerator.Value;
                    }
                }
                return null;
            }

            private bool ContainsKey(object key)
            {
                return entries.Contains(key);
            }

            private void RemoveEntry(object key, object entry)
            {
                IDictionary values = (IDictionary)entries[key];
                values.Remove(entry);
                entryCount--;
                // Dropping an emptied group keeps ContainsKey true only for paths that still hold
                // entries.
                if (values.Count == 0)
                {
                    entries.Remove(key);
                }
            }

            private void AddEntry(object key, object entry)
            {
                IDictionary values = (IDictionary)entries[key];
                // The group is created on first use of a path. Add throws ArgumentException if the
                // same entry is already in the group.
                if (values == null)
                {
                    values = new HybridDictionary();
                    entries.Add(key, values);
                }
                values.Add(entry, entry);
                entryCount++;
            }

            protected partial class ItemEntry : ContextNode.ContextSegment.ContextSegmentEntry
            {
                public ItemEntry(ItemNodeBase.MultiValueStore store, ScopePath path)
                    : base(store, path)
                {
                    // The watcher starts with watching off, so change events are ignored until
                    // activation.
                    watcher = new ItemEntryWatcher(store.key, this);
                }

                protected internal bool IsActive
                {
                    get { return this.State() == ElementState.Resolved; }
                }

                protected override void OnRemoved()
                {
                    // Base OnRemoved runs while the entry is still in its group.
                    base.OnRemoved();
                    ((MultiValueStore)base.Segment()).RemoveEntry(this.Path(), this);
                }

                protected override void OnAdded()
                {
                    ((MultiValueStore)base.Segment()).AddEntry(this.Path(), this);
                    // The entry is filed before base OnAdded runs, so it can already be found
                    // during that call.
                    base.OnAdded();
                }

                protected override void OnActivated()
                {
                    base.OnActivated();
                    ((MultiValueStore)base.Segment()).AddEntry(this.Path(), this);
                    // Watching is switched on before the path is watched, so OnChanged mirrors
                    // state for that path.
                    watcher.SetWatching(true);
                    watcher.Watch(this.Path());
                }

                protected override void OnDeactivated()
                {
                    base.OnDeactivated();
                    ((MultiValueStore)base.Segment()).RemoveEntry(this.Path(), this);
                    // Watching is switched off before the path is cleared, so OnChanged stops
                    // mirroring state.
                    watcher.SetWatching(false);
                    watcher.Watch(null);
                }

                protected internal partial class ItemEntryWatcher : KeyWatcher
                {
                    public ItemEntryWatcher(NodeKey key, ItemNodeBase.MultiValueStore.ItemEntry owner)
                        : base(key)
                    {
                        this.owner = owner;
                        isWatching = false;
                    }

                    protected override void OnKeyLost()
                    {
                        base.OnKeyLost();
                        // Losing the key makes the entry unresolved, which IsActive and FindEntry
                        // with activeOnly treat as inactive.
                        owner.SetState(ElementState.Unresolved);
                    }

                    protected override void OnKeyFound(NodeKey key)
                    {
                        base.OnKeyFound(key);
                        owner.SetState(ElementState.Resolved);
                    }

                    protected override void OnChanged(EventArgs e)
                    {
                        base.OnChanged(e);
                        // Only while watching does a change copy the watcher's own State() onto
                        // the entry.
                        if (isWatching)
                        {
                            owner.SetState(this.State());
                        }
                    }

                    internal void SetWatching(bool watching)
                    {
                        isWatching = watching;
                    }
                }
            }

            protected partial class ItemStoreEnumerator : IEnumerator
            {
                public ItemStoreEnumerator(ItemNodeBase.MultiValueStore store)
                {
                    this.store = store;
                    outerEnumerator = null;
                    innerEnumerator = null;
                }

                public void Reset()
                {
                    // Clearing both enumerators makes the next MoveNext start again from the first
                    // group.
                    outerEnumerator = null;
                    innerEnumerator = null;
                }

                /// <summary>
                /// On the first call the loop creates the outer enumerator, still before its first
                /// element, then advances it and opens the first group. Later calls drain the
                /// current group before moving to the next. For groups A holding a1 and B holding
                /// b1 and b2, it yields a1, b1 and b2 in dictionary order, then returns false once
                /// the outer enumerator runs out.
                /// </summary>
                public bool MoveNext()
                {
                    while (true)
                    {
                        if (innerEnumerator != null && innerEnumerator.MoveNext())
                        {
                            return true;
                        }
                        if (outerEnumerator == null)
                        {
                            outerEnumerator = store.entries.GetEnumerator();
                        }
                        else
                        {
                            if (!outerEnumerator.MoveNext())
                            {
                                break;
                            }
                            innerEnumerator = ((IDictionary)outerEnumerator.Value).GetEnumerator();
                        }
                    }
                    return false;
                }

                public object Current
                {
                    // Reads the current entry of the inner group, so it is valid only after
                    // MoveNext has returned true.
                    get { return innerEnumerator.Value; }
                }
            }
        }
    }
}
