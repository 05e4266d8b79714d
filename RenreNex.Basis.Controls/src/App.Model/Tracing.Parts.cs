/*
 * Holds the state of change-tracking layers that each wrap a parent broadcaster. One keeps its own
 * changed and changing events and a depth. One counts open scopes before passing calls up. One
 * gathers pending compound-edit starts, and one pairs a recorder with the document it records.
 * ScopeCounter passes every call on to its parent after its own bookkeeping, so the parent sees
 * the same Begin and Finish order it would see without the wrapper.
 */
using System;
using System.Collections.Generic;
using App.Contracts;
using App.Recording;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace App.Model
{
    public partial class ChangeBroadcaster
    {
        internal readonly BroadcasterBase parent;
        internal readonly FSharpEvent<ChangeHandler, ChangeArgs> changedEvent;
        internal readonly FSharpEvent<ChangeHandler, ChangeArgs> changingEvent;
        internal int depth;

        public ChangeBroadcaster(BroadcasterBase parent)
        {
            this.parent = parent;
            this.changedEvent = new FSharpEvent<ChangeHandler, ChangeArgs>();
            this.changingEvent = new FSharpEvent<ChangeHandler, ChangeArgs>();
        }
    }

    /// <summary>
    /// While a scope of a marker is open, edits of that marker are not accepted; everything else
    /// passes to the parent.
    /// </summary>
    public partial class ScopeCounter
    {
        internal readonly BroadcasterBase parent;
        internal readonly FSharpRef<int> count;
        internal readonly FSharpRef<int> defaultCount;

        public ScopeCounter(BroadcasterBase parent)
        {
            this.parent = parent;
            // Both counters start at zero before any Begin call; as ref cells they can be shared
            // by reference rather than copied.
            this.count = new FSharpRef<int>(0);
            this.defaultCount = new FSharpRef<int>(0);
        }

        public override FSharpOption<ParentNode> ParentOption
        {
            get { return FSharpOption<ParentNode>.Some(this.parent); }
        }

        public override bool Accepts(Marker d)
        {
            // An operation is accepted only when this layer and the parent both agree; because &&
            // stops early, the parent is not asked once IsIdle returns false.
            return this.IsIdle(d) && this.parent.Accepts(d);
        }

        public override bool IsReady
        {
            get { return this.parent.IsReady; }
        }

        public override void Begin(Marker d)
        {
            // The count is raised before the parent begins, and Finish lowers it before the parent
            // finishes, so the count always changes ahead of the parent.
            this.Increment(d);
            this.parent.Begin(d);
        }

        public override void Finish(Marker d)
        {
            this.Decrement(d);
            this.parent.Finish(d);
        }

        public override void Raise(IOperationSource d)
        {
            this.parent.Raise(d);
        }
    }

    public partial class BatchChangeFilter
    {
        internal readonly List<AppendSource> pending;

        public BatchChangeFilter(BroadcasterBase parent) : base(parent)
        {
            // The base constructor runs first with the same parent; the list starts empty.
            this.pending = new List<AppendSource>();
        }
    }

    public partial class ObservableOperation
    {
        internal readonly IRecorder inner;
        internal readonly IDocumentNode document;
        internal int countA;
        internal int countB;

        public ObservableOperation(IRecorder inner, IDocumentNode document)
        {
            this.inner = inner;
            this.document = document;
        }
    }
}
