namespace App.Controls;
/// <summary>Represents an abstract node that shares an observer with related nodes.</summary>
public abstract partial class Events2 : App.Controls.Base.ViewBase
{
    protected Events2(App.Core2.TreeNode node) : base(node)
    {
        observer = new App.Core2.NodeObserver(this);
    }
    protected Events2(App.Core2.TreeNode node, Events2 source) : base(node)
    {
        observer = source.GetObserver();
    }
    /// <summary>Gets the observer.</summary>
    public override App.Core2.NodeObserver GetObserver()
    {
        return observer;
    }
    protected override void OnRemoved()
    {
        base.OnRemoved();
        if ((object)observer.GetTarget() == this)
        {
            observer.Reset();
        }
    }
    protected override void OnCleared()
    {
        base.OnCleared();
        if ((object)observer.GetTarget() == this)
        {
            observer.Reset();
        }
    }
    protected override void NodeKey()
    {
        base.NodeKey();
        if ((object)observer.GetTarget() == this)
        {
            observer.Update();
        }
    }
}
