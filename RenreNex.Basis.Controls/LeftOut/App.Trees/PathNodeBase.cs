/*
 * Path node that reports a target whenever its target field is set. Its scope's segment items
 * label themselves "(part)" and render their target's path through ScopePath.Format.
 */
using App.Queries;
using Keys;

namespace App.Trees
{
    public abstract partial class PathNodeBase : BranchNodeBase
    {
        protected PathNodeBase(ChildrenNodeBase parent, SectionNodeBase section)
            : base(parent, section)
        {
        }

        protected override bool HasTarget()
        {
            return target != null;
        }

        protected partial class PathScope : ScopedNodeBase.ScopedSegment
        {
            protected partial class PathSegment : ScopedNodeBase.ScopedSegment.ScopedSegmentItem
            {
                public PathSegment(PathNodeBase.PathScope scope)
                    : base(scope)
                {
                    // The typed scope is kept alongside the one handed to the base constructor.
                    this.pathScope = scope;
                }

                public override string Label
                {
                    get { return "(part)"; }
                }

                public override string Text()
                {
                    return ScopePath.Format(this.Target().Path);
                }
            }
        }
    }
}
