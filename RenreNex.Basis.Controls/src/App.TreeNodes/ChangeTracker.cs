namespace App.TreeNodes;

class ChangeTracker
{
    //the node whose change is tracked
    private readonly ItemNode context;

    //the scope in which the next node is looked up
    private readonly App.Contexts.StorageItem scope;

    //the node before the change
    private TreeNode previousNode;

    //the node after the change
    private TreeNode nextNode;

    //whether the presence of the node differs
    private bool presenceChanged;

    //whether the ready state differs
    private bool readyChanged;

    //whether the dirty state differs
    private bool dirtyChanged;

    //whether the locked state differs
    private bool lockedChanged;

    //whether the flagged state differs
    private bool flaggedChanged;

    //whether the pinned state differs
    private bool pinnedChanged;

    //whether the resolved state differs
    private bool resolvedChanged;

    private ChangeTracker(ItemNode context, App.Contexts.StorageItem scope)
    {
        this.context = context;
        this.scope = scope;
    }

    //the tracked node
    public ItemNode GetContext() => this.context;

    //the scope
    public App.Contexts.StorageItem GetScope() => this.scope;

    //the current wrapped node
    public TreeNode GetCurrentNode() => this.context.Wrapped();

    //the node before the change
    public TreeNode GetPreviousNode() => this.previousNode;

    //the node after the change
    public TreeNode GetNextNode() => this.nextNode;

    //whether the presence of the node differs
    public bool PresenceChanged() => this.presenceChanged;

    //whether the ready state differs
    public bool ReadyChanged() => this.readyChanged;

    //whether the dirty state differs
    public bool DirtyChanged() => this.dirtyChanged;

    //whether the locked state differs
    public bool LockedChanged() => this.lockedChanged;

    //whether the flagged state differs
    public bool FlaggedChanged() => this.flaggedChanged;

    //whether the pinned state differs
    public bool PinnedChanged() => this.pinnedChanged;

    //whether the resolved state differs
    public bool ResolvedChanged() => this.resolvedChanged;

    //creates a tracker and computes the differences
    public static ChangeTracker Create(ItemNode context, App.Contexts.StorageItem scope)
    {
        // Differences are computed once at creation; later changes to the node are not reflected
        // until a new tracker is made.
        ChangeTracker tracker = new ChangeTracker(context, scope);
        tracker.Compute();
        return tracker;
    }

    //computes the differences between the previous and the next node
    private void Compute()
    {
        TreeNode current = this.context.Wrapped();
        this.previousNode = this.context.Overlay();
        // With no scope the next node is the current wrapped node itself, so the tracker compares
        // the overlay against the unwrapped state.
        this.nextNode = this.scope is not null ? current.CreateRenderer().GetItem(this.scope) : current;
        // Each flag is an exclusive or, so it is true only when exactly one side holds the state;
        // a null node counts as lacking every state.
        this.presenceChanged = (this.IsPresent(this.previousNode) ^ this.IsPresent(this.nextNode));
        this.readyChanged = (this.IsReady(this.previousNode) ^ this.IsReady(this.nextNode));
        this.dirtyChanged = (this.IsDirty(this.previousNode) ^ this.IsDirty(this.nextNode));
        this.lockedChanged = (this.IsLocked(this.previousNode) ^ this.IsLocked(this.nextNode));
        this.flaggedChanged = (this.IsFlagged(this.previousNode) ^ this.IsFlagged(this.nextNode));
        this.pinnedChanged = (this.IsPinned(this.previousNode) ^ this.IsPinned(this.nextNode));
        this.resolvedChanged = (this.IsResolved(this.previousNode) ^ this.IsResolved(this.nextNode));
    }

    private bool IsPresent(TreeNode node) => node is not null;

    private bool IsReady(TreeNode node) => node is not null && node.IsShown();

    private bool IsDirty(TreeNode node) => node is not null && node.IsEnabled();

    private bool IsLocked(TreeNode node) => node is not null && node.HasActivations();

    private bool IsFlagged(TreeNode node) => node is not null && node.IsActive();

    private bool IsPinned(TreeNode node) => node is not null && node.IsLoaded();

    //falls back to the current wrapped node when there is none
    private bool IsResolved(TreeNode node) => node is null ? this.context.Wrapped().IsIdle() : node.IsIdle();

    /// <summary>
    /// Intentionally does nothing; callers may still call it to end the tracking step.
    /// </summary>
    public void Finish()
    {
    }

    //sets the next node as the overlay when it differs from the previous one
    public void Commit()
    {
        // Reference comparison, not equality: an equal but distinct node is still committed and
        // still triggers the follow-up call.
        if (!ReferenceEquals(this.previousNode, this.nextNode))
        {
            // The overlay is replaced before the follow-up call so that call sees the new node.
            this.context.SetOverlay(this.nextNode);
            this.context.RaiseAttached();
        }
    }

    //sends the notifications for the recorded changes
    public void Revert()
    {
        // The current wrapped node is read once, so every notification below passes the same node
        // even if a handler changes the overlay.
        TreeNode current = this.context.Wrapped();
        // Notifications run from resolved down to presence; ready and presence only notify the
        // node itself, without the two outer levels.
        if (this.resolvedChanged)
        {
            this.context.RaiseShown();
            // The outer level is notified before the inner one, for every state that has one.
            this.context.Collection().SourceState().RaiseItemSetting(current);
            this.context.Collection().RelayItemSwapping(current);
        }
        if (this.pinnedChanged)
        {
            this.context.RaiseHidden();
            this.context.Collection().SourceState().RaiseItemCleared(current);
            this.context.Collection().RelayItemFlushed(current);
        }
        if (this.flaggedChanged)
        {
            this.context.RaiseResized();
            this.context.Collection().SourceState().RaiseItemClearing(current);
            this.context.Collection().RelayItemFlushing(current);
        }
        if (this.lockedChanged)
        {
            this.context.RaiseMoved();
            this.context.Collection().SourceState().RaiseItemFlushed(current);
            this.context.Collection().RelayItemCleared(current);
        }
        if (this.dirtyChanged)
        {
            this.context.RaiseRenamed();
            this.context.Collection().SourceState().RaiseItemFlushing(current);
            this.context.Collection().RelayItemClearing(current);
        }
        if (this.readyChanged)
        {
            this.context.RaiseUpdated();
        }
        if (this.presenceChanged)
        {
            this.context.RaiseDetached();
        }
    }
}
