/*
 * Declares an abstract layer built on a tree node, and a selection entry that first runs the base
 * handler, then notifies its tree node if it has one, then adjusts its element's reference count:
 * deselecting adds a reference and selecting releases one.
 */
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
                App.TreeNodes.TreeNode node = this.GetNode();
                // An entry may have no node, and the reference count still changes either way.
                if (node != null)
                {
                    node.NotifyDeactivated();
                }
                this.GetElement().AddReference();
            }
            protected override void OnSelected()
            {
                base.OnSelected();
                App.TreeNodes.TreeNode node = this.GetNode();
                if (node != null)
                {
                    node.NotifyDeactivatedAndExit();
                }
                this.GetElement().ReleaseReference();
            }
        }
    }
}
