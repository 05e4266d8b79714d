namespace App.Controls;
/// <summary>Represents an abstract node that shares an observer with related nodes.</summary>
public abstract partial class Events2 : App.Controls.Base.ViewBase
{
    private App.TreeNodes.PageNode observer;

    /// <summary>
    /// A node built without a source gets an observer of its own; a node built from a source shares
    /// that source's observer.
    /// </summary>
    protected Events2(App.TreeNodes.TreeNode node) : base(node)
    {
        observer = new App.TreeNodes.PageNode(this);
    }
    protected Events2(App.TreeNodes.TreeNode node, Events2 source) : base(node)
    {
        observer = source.CreateLayout();
    }
    /// <summary>Gets the observer.</summary>
    public override App.TreeNodes.PageNode CreateLayout()
    {
        return observer;
    }
    protected override void OnDeactivated()
    {
        base.OnDeactivated();
        // Only the node the observer holds as pending raises the event, so the other nodes sharing
        // the observer stay quiet.
        if (observer.PendingState() == this)
        {
            observer.RaiseLoading();
        }
    }
    protected override void OnDeactivatedAgain()
    {
        base.OnDeactivatedAgain();
        if (observer.PendingState() == this)
        {
            observer.RaiseLoading();
        }
    }
    protected override void OnClosed()
    {
        base.OnClosed();
        if (observer.PendingState() == this)
        {
            observer.RaiseLoaded();
        }
    }
}
