namespace App.Rules;
public abstract class LayerBase : ViewBaseNode
{
    protected LayerBase(App.TreeNodes.TreeNode node) : base(node)
    {
    }
}
public abstract partial class SelectionBase
{
    protected abstract class SelectionState : SubspaceBase.ContainerBase
    {
        protected class SelectionEntry : SubspaceBase.ContainerBase.ContainerEntry
        {
            public SelectionEntry(SelectionBase.SelectionState state, global::Core.VersionedName key) : base(state, key)
            {
            }
            protected override void OnDeselected()
            {
                base.OnDeselected();
                App.TreeNodes.TreeNode node = ((global::Nodes.SessionBase.ObservableHost.ObservableHostItem)this).GetNode();
                if (node != null)
                {
                    node.NotifyDeactivated();
                }
                ((global::Nodes.SessionBase.ObservableHost.ObservableHostItem)this).GetElement().AddReference();
            }
            protected override void OnSelected()
            {
                base.OnSelected();
                App.TreeNodes.TreeNode node = ((global::Nodes.SessionBase.ObservableHost.ObservableHostItem)this).GetNode();
                if (node != null)
                {
                    node.NotifyDeactivatedAndExit();
                }
                ((global::Nodes.SessionBase.ObservableHost.ObservableHostItem)this).GetElement().ReleaseReference();
            }
        }
    }
}
