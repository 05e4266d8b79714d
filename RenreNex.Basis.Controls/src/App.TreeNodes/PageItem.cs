/*
 * Captures, for one PageNode, the state before and after a change in a given domain, and which of
 * three properties flipped. Create fixes both states and the three flags once. Apply then moves
 * the node to the new state, and Finish raises the node's events and the tracker notifications for
 * whatever flipped. Later changes to the node do not alter what is reported.
 */
using Nodes;

namespace App.TreeNodes;

internal class PageItem
{
    private readonly PageNode node;
    private readonly VariableBase domain;
    private TreeItem previousState;
    private TreeItem currentState;
    private bool existenceChanged;
    private bool activeChanged;
    private bool dirtyChanged;

    private PageItem(PageNode node, VariableBase domain)
    {
        this.node = node;
        this.domain = domain;
    }

    public PageNode Node()
    {
        return this.node;
    }

    public VariableBase Domain()
    {
        return this.domain;
    }

    public TreeItem State()
    {
        return this.node.State();
    }

    public TreeItem PreviousState()
    {
        return this.previousState;
    }

    public TreeItem CurrentState()
    {
        return this.currentState;
    }

    public bool ExistenceChanged()
    {
        return this.existenceChanged;
    }

    public bool ActiveChanged()
    {
        return this.activeChanged;
    }

    public bool DirtyChanged()
    {
        return this.dirtyChanged;
    }

    public static PageItem Create(PageNode node, VariableBase domain)
    {
        PageItem item = new PageItem(node, domain);
        item.Initialize();
        return item;
    }

    private void Initialize()
    {
        TreeItem item = this.node.State();
        this.previousState = this.node.PendingState();
        // With no domain, the current state is the node's own state; otherwise it is the entry
        // that the render state holds for that domain.
        this.currentState = this.domain != null ? item.CreateRenderState().GetEntry(this.domain) : item;
        // Each flag is an XOR of before and after, so it is true only when the property differs.
        // For example, a null previous state and a non-null current state make existenceChanged
        // true.
        this.existenceChanged = this.HasState(this.previousState) ^ this.HasState(this.currentState);
        this.activeChanged = this.IsShownState(this.previousState) ^ this.IsShownState(this.currentState);
        this.dirtyChanged = this.IsDirtyState(this.previousState) ^ this.IsDirtyState(this.currentState);
    }

    private bool HasState(TreeItem item)
    {
        return item != null;
    }

    private bool IsShownState(TreeItem item)
    {
        return item != null && item.IsShown();
    }

    private bool IsDirtyState(TreeItem item)
    {
        // A missing state counts as dirty exactly when the node's own state is unreferenced,
        // matching the fallback in PageNode.IsDirty.
        if (item == null)
        {
            return this.node.State().IsUnreferenced();
        }
        else
        {
            return item.IsUnreferenced();
        }
    }

    public void Touch()
    {
    }

    public void Apply()
    {
        // Nothing happens when both states are the same object, so an unchanged item raises no
        // Loading.
        if (!object.ReferenceEquals(this.previousState, this.currentState))
        {
            this.node.SetPendingState(this.currentState);
            this.node.RaiseLoading();
        }
    }

    public void Finish()
    {
        TreeItem item = this.node.State();
        // All dirty notifications pass node.State(), not the captured previous or current state.
        if (this.dirtyChanged)
        {
            this.node.RaiseSaved();
            this.node.Tracker().Collection().SourceState().RaisePairClearing(item);
            this.node.Tracker().Collection().RelayPairClearing(item);
            this.node.Tracker().RaiseLinkMoved(item);
        }
        if (this.activeChanged)
        {
            this.node.RaiseSaving();
        }
        if (this.existenceChanged)
        {
            this.node.RaiseLoaded();
        }
    }
}
