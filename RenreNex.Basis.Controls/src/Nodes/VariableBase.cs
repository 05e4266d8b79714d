/*
 * A stored item whose lifecycle hooks, while IsInitializing is true, forward to matching core
 * handlers on the owning collection after the base behaviour has run.
 */
using Nodes;
using App.Contexts;
using App.Events;
using App.TreeNodes;

namespace Nodes;

public abstract class VariableBase : StorageItem
{
    protected VariableBase(TrackedCollectionBase store, IStorageRecord context) : base(store, context)
    {
    }

    /// <summary>
    /// Returns the record held by the base class, which the constructor passes on as context.
    /// </summary>
    public IStorageRecord Context()
    {
        return this.record;
    }

    protected override void RaiseClosedInternal()
    {
        base.RaiseClosedInternal();
        // The collection is told only during initialization; otherwise only the base behaviour
        // runs.
        if (this.IsInitializing)
        {
            this.collection.OnItemEnablingCore(this);
        }
    }

    protected override void RaiseClosed()
    {
        // Each override calls base first, so the collection hears about the change after the
        // item's own handling.
        base.RaiseClosed();
        if (this.IsInitializing)
        {
            this.collection.OnItemEnabledCore(this);
        }
    }

    protected override void RaiseStarted()
    {
        base.RaiseStarted();
        if (this.IsInitializing)
        {
            this.collection.OnItemDisablingCore(this);
        }
    }

    protected override void RaiseStartedInternal()
    {
        base.RaiseStartedInternal();
        if (this.IsInitializing)
        {
            this.collection.OnItemDisabledCore(this);
        }
    }

    protected override void RaiseStopped()
    {
        base.RaiseStopped();
        if (this.IsInitializing)
        {
            this.collection.OnItemPinningCore(this);
        }
    }
}
