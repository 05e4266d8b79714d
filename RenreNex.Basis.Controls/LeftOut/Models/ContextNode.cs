/*
 * Entries in a context segment hold a reference on their node, and on their element when one is
 * set, for as long as they are active. They take the references after base activation and release
 * them after base deactivation.
 */
using App.Core;
using Keys;

namespace Models
{
    public abstract class ContextNode : TreeContainerBase
    {
        protected abstract class ContextSegment : TreeContainerBase.TreeItemScope
        {
            protected class ContextSegmentEntry : TreeContainerBase.TreeItemScope.TreeItemScopeEntry
            {
                public ContextSegmentEntry(ContextNode.ContextSegment segment, ScopePath path)
                    : base(segment, path)
                {
                }

                protected override void OnActivated()
                {
                    base.OnActivated();
                    ElementKey element = this.Element();
                    if (element != null)
                    {
                        element.AddReference();
                    }
                    this.Node().AddReference();
                }

                protected override void OnDeactivated()
                {
                    base.OnDeactivated();
                    // Element() is read again here, so the counts balance only if it returns the
                    // same element as at activation.
                    ElementKey element = this.Element();
                    if (element != null)
                    {
                        element.ReleaseReference();
                    }
                    this.Node().ReleaseReference();
                }
            }
        }
    }
}
