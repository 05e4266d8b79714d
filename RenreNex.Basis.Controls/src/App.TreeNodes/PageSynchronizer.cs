/*
 * Coordinates a batch change over every PageNode in a store for one domain. Create wraps each
 * entry of the store's pairs view in a PageItem and sorts the transitions into four lists:
 * appeared, disappeared, became shown and became hidden. Commit sends the before-change
 * notifications for those lists, and Refresh moves each node to its new state. Rollback lets each
 * item raise its own events, then sends the after-change notifications in reverse list order. The
 * lists are filled only at creation, so every later call reports the same sets.
 */
using App.Events;
using Nodes;
using App.Contexts;

namespace App.TreeNodes;

internal class PageSynchronizer
{
    private readonly WrappedCollection store;
    private readonly VariableBase domain;
    /// <summary>
    /// Each list stays null until its first entry, so a null list means nothing of that kind
    /// happened.
    /// </summary>
    private System.Collections.IList items;
    private System.Collections.IList added;
    private System.Collections.IList removed;
    private System.Collections.IList shown;
    private System.Collections.IList hidden;

    private PageSynchronizer(WrappedCollection store, VariableBase domain)
    {
        this.store = store;
        this.domain = domain;
    }

    public WrappedCollection Store()
    {
        return this.store;
    }

    public VariableBase Domain()
    {
        return this.domain;
    }

    public static PageSynchronizer Create(WrappedCollection store, VariableBase domain)
    {
        PageSynchronizer synchronizer = new PageSynchronizer(store, domain);
        synchronizer.Initialize();
        return synchronizer;
    }

    private void Initialize()
    {
        this.items = new System.Collections.ArrayList(this.store.PairsView().Count);
        foreach (object entry in this.store.PairsView())
        {
            // Every pairs-view entry must be a PageNode; any other object makes the cast throw.
            PageItem item = PageItem.Create((PageNode)entry, this.domain);
            this.items.Add(item);
            TreeItem previous = item.PreviousState();
            TreeItem current = item.CurrentState();
            bool appeared = previous == null && current != null;
            bool disappeared = previous != null && current == null;
            // One item can land in two lists. A null previous state with a shown current state
            // counts as both appeared and became shown, so the item goes into both added and
            // shown.
            bool becameShown = (previous == null || !previous.IsShown()) && (current != null && current.IsShown());
            bool becameHidden = previous != null && previous.IsShown() && (current == null || !current.IsShown());
            if (appeared)
            {
                this.added = Append(this.added, current);
            }
            if (disappeared)
            {
                this.removed = Append(this.removed, previous);
            }
            if (becameShown)
            {
                this.shown = Append(this.shown, current);
            }
            if (becameHidden)
            {
                this.hidden = Append(this.hidden, previous);
            }
        }
    }

    /// <summary>
    /// Creates the list on first use and returns it, so callers must store the result back.
    /// </summary>
    private static System.Collections.IList Append(System.Collections.IList list, TreeItem item)
    {
        if (list == null)
        {
            list = new System.Collections.ArrayList();
            list.Add(item);
        }
        else
        {
            list.Add(item);
        }
        return list;
    }

    public void Commit()
    {
        // The before-change order is added, removed, shown, hidden. Each goes to ItemNode first,
        // then to the store relay, then to the store's source state.
        if (this.added != null)
        {
            ItemNode.NotifyLinksUpdated(added);
            this.store.RelayPairsChanging(this.added);
            this.store.SourceState().RaisePairsChanging(this.added);
        }
        if (this.removed != null)
        {
            ItemNode.NotifyLinksRelinking(removed);
            this.store.RelayPairsMoving(this.removed);
            this.store.SourceState().RaisePairsMoving(this.removed);
        }
        if (this.shown != null)
        {
            ItemNode.NotifyLinksReattaching(shown);
            this.store.RelayPairsSetting(this.shown);
            this.store.SourceState().RaisePairsSetting(this.shown);
        }
        if (this.hidden != null)
        {
            ItemNode.NotifyLinksRemoved(hidden);
            this.store.RelayPairsReplacing(this.hidden);
            this.store.SourceState().RaisePairsReplacing(this.hidden);
        }
        foreach (object item in this.items)
        {
            ((PageItem)item).Touch();
        }
    }

    public void Refresh()
    {
        // Each item changes its node only if its two captured states differ.
        foreach (object item in this.items)
        {
            ((PageItem)item).Apply();
        }
    }

    public void Rollback()
    {
        // Per-item events go first. The after-change notifications then run in the order hidden,
        // shown, removed, added, each going to the source state, the relay and ItemNode in that
        // order, which is the reverse of Commit.
        foreach (object item in this.items)
        {
            ((PageItem)item).Finish();
        }
        if (this.hidden != null)
        {
            this.store.SourceState().RaisePairsReplaced(this.hidden);
            this.store.RelayPairsReplaced(this.hidden);
            ItemNode.NotifyLinksChanged(hidden);
        }
        if (this.shown != null)
        {
            this.store.SourceState().RaisePairsSet(this.shown);
            this.store.RelayPairsSet(this.shown);
            ItemNode.NotifyLinksRemoving(shown);
        }
        if (this.removed != null)
        {
            this.store.SourceState().RaisePairsMoved(this.removed);
            this.store.RelayPairsMoved(this.removed);
            ItemNode.NotifyLinksDetaching(removed);
        }
        if (this.added != null)
        {
            this.store.SourceState().RaisePairsChanged(this.added);
            this.store.RelayPairsChanged(this.added);
            ItemNode.NotifyLinksReplacing(added);
        }
    }
}
