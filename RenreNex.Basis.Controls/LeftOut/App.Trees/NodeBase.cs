/*
 * Gives each tree node a NodeBinding, either its own or the one of a source node. Only the
 * binding's owner resets it after a parent or position change and updates it after an active
 * change.
 */
using App.Core;
using App.Queries;

namespace App.Trees
{
    public abstract partial class NodeBase : RootNodeBase
    {
        protected NodeBase(ElementKey element)
            : base(element)
        {
            binding = new NodeBinding(this);
        }

        protected NodeBase(ElementKey element, NodeBase source)
            : base(element)
        {
            // Uses the source node's binding object instead of creating a new one.
            binding = source.Binding;
        }

        public override NodeBinding Binding
        {
            get { return binding; }
        }

        protected override void OnParentChanged()
        {
            base.OnParentChanged();
            // The object cast forces a reference comparison against the binding's owner.
            if ((object)binding.Owner() == this)
            {
                binding.Reset();
            }
        }

        protected override void OnPositionChanged()
        {
            base.OnPositionChanged();
            if ((object)binding.Owner() == this)
            {
                binding.Reset();
            }
        }

        protected override void OnActiveChanged()
        {
            base.OnActiveChanged();
            if ((object)binding.Owner() == this)
            {
                binding.Update();
            }
        }
    }
}
