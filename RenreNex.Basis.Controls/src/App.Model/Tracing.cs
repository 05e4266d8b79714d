/*
 * Passes operation sources up to a parent node and records them for undo. ChangeBroadcaster
 * forwards calls to its parent and wraps Raise in Changing and Changed events whose arguments
 * follow a depth counter. BatchChangeFilter builds on it and raises only the outermost of nested
 * append/end pairs. ObservableOperation opens and closes scopes on two counters and, when a source
 * is admitted, queues an undo record or a patch-step snapshot on an inner recorder. ScopeCounter
 * keeps a separate pair of counts keyed on the marker tag.
 */
using App.Bases;
using App.Contracts;
using App.Recording;
using App.Recording.Markers;
using App.Recording.Records;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using System;

namespace App.Model
{
    /// <summary>
    /// Passes the operations to the parent node and raises the events around each of them.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class ChangeBroadcaster : BroadcasterBase, IChangeEvents
    {
        public IEvent<ChangeHandler, ChangeArgs> Changed
        {
            get
            {
                return this.changedEvent.Publish;
            }
        }

        public IEvent<ChangeHandler, ChangeArgs> Changing
        {
            get
            {
                return this.changingEvent.Publish;
            }
        }

        /// <summary>
        /// Wraps the parent in Some unconditionally, so this layer always reports a parent.
        /// </summary>
        public override FSharpOption<ParentNode> ParentOption
        {
            get
            {
                return FSharpOption<ParentNode>.Some(this.parent);
            }
        }

        /// <summary>
        /// Accepts, IsReady, Begin and Finish are decided entirely by the parent.
        /// </summary>
        public override bool Accepts(Marker d)
        {
            return this.parent.Accepts(d);
        }

        public override bool IsReady
        {
            get
            {
                return this.parent.IsReady;
            }
        }

        public override void Begin(Marker d)
        {
            this.parent.Begin(d);
        }

        public override void Finish(Marker d)
        {
            this.parent.Finish(d);
        }

        /// <summary>
        /// Worked example, starting at depth 0. An append raises depth to 1 and gets arguments
        /// (true, false). A nested append makes depth 2 and gets (false, false). Its end brings
        /// depth back to 1 and gets (false, false). The outer end brings depth to 0 and gets
        /// (false, true). Any other source gets (true, true) at depth 0 and (false, false) inside a
        /// pair. Close sources count as ends here.
        /// </summary>
        public override void Raise(IOperationSource d)
        {
            ChangeArgs y;
            if (d is AppendSource)
            {
                this.depth = this.depth + 1;
                y = new ChangeArgs(d, this.depth == 1, false);
            }
            else if (d is EndSource || d is CloseSource)
            {
                this.depth = this.depth - 1;
                y = new ChangeArgs(d, false, this.depth == 0);
            }
            else
            {
                y = new ChangeArgs(d, this.depth == 0, this.depth == 0);
            }
            ChangeArgs a = y;
            // The extra increment lasts only while the events and the parent run. A reentrant
            // Raise on this object during that time sees depth one higher, so an unrelated source
            // gets (false, false).
            this.depth = this.depth + 1;
            // Changing fires before the parent sees the operation and Changed fires after it.
            this.changingEvent.Trigger(this, a);
            this.parent.Raise(d);
            this.changedEvent.Trigger(this, a);
            this.depth = this.depth - 1;
        }

        IEvent<ChangeHandler, ChangeArgs> IChangeEvents.Changed
        {
            get
            {
                return this.changedEvent.Publish;
            }
        }

        IEvent<ChangeHandler, ChangeArgs> IChangeEvents.Changing
        {
            get
            {
                return this.changingEvent.Publish;
            }
        }
    }

    /// <summary>
    /// Counts the nested scopes separately for the default marker and the other ones.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class ScopeCounter : BroadcasterBase
    {
        /// <summary>
        /// Tag 1 markers are tracked in defaultCount and all other tags in count. Each kind is idle
        /// when its own counter is zero, whatever the other counter holds.
        /// </summary>
        internal bool IsIdle(Marker d)
        {
            bool result;
            if (d.Tag == 1)
            {
                result = this.defaultCount.contents == 0;
            }
            else
            {
                result = this.count.contents == 0;
            }
            return result;
        }

        /// <summary>
        /// The counters change through the FSharpRef cell's contents. Increment and Decrement must
        /// be paired per tag for IsIdle to become true again.
        /// </summary>
        internal void Increment(Marker d)
        {
            if (d.Tag == 1)
            {
                FSharpRef<int> defaultCount = this.defaultCount;
                defaultCount.contents = defaultCount.contents + 1;
            }
            else
            {
                FSharpRef<int> count = this.count;
                count.contents = count.contents + 1;
            }
        }

        internal void Decrement(Marker d)
        {
            if (d.Tag == 1)
            {
                FSharpRef<int> defaultCount = this.defaultCount;
                defaultCount.contents = defaultCount.contents - 1;
            }
            else
            {
                FSharpRef<int> count = this.count;
                count.contents = count.contents - 1;
            }
        }
    }

    /// <summary>
    /// Raises only the outermost append and end operations of nested batches.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class BatchChangeFilter : ChangeBroadcaster
    {
        /// <summary>
        /// Example: appends A1, A2 and A3 arrive. Only A1 reaches the base, when pending first
        /// holds one item. The next two ends just pop pending. The third end empties pending and is
        /// raised. Any other source, or an end that arrives while pending is empty, takes the flush
        /// path at the bottom.
        /// </summary>
        public override void Raise(IOperationSource d)
        {
            if (d is AppendSource)
            {
                AppendSource f = (AppendSource)d;
                this.pending.Add(f);
                bool flag = this.pending.Count == 1;
                if (flag)
                {
                    base.Raise(f);
                }
                return;
            }
            if (d is EndSource && this.pending.Count > 0)
            {
                EndSource h = (EndSource)d;
                this.pending.RemoveAt(this.pending.Count - 1);
                bool flag2 = this.pending.Count == 0;
                if (flag2)
                {
                    base.Raise(h);
                }
                return;
            }
            // The loop starts at index 1 because pending[0] was already raised when it arrived.
            // With pending [A1, A2, A3] it raises A2 and A3. With one item or none, num2 is below
            // 1 and the loop is skipped.
            int num = 1;
            int num2 = this.pending.Count - 1;
            bool flag3 = num2 >= num;
            if (flag3)
            {
                do
                {
                    base.Raise(this.pending[num]);
                    num++;
                } while (num != num2 + 1);
            }
            // Clearing pending means the ends that follow find it empty. Each of them then goes
            // straight to the base through this path.
            this.pending.Clear();
            base.Raise(d);
        }
    }

    /// <summary>
    /// Records the operations in the inner recorder while no scope is open.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class ObservableOperation : BroadcasterBase, IRecorder
    {
        /// <summary>
        /// Null is how FSharpOption represents None, so this layer reports no parent.
        /// </summary>
        public override FSharpOption<ParentNode> ParentOption
        {
            get
            {
                return null;
            }
        }

        public IRecorder Inner
        {
            get
            {
                return this.inner.Inner;
            }
        }

        /// <summary>
        /// Both branches require the inner recorder to be settled. Tag 1 markers also need countB
        /// to be zero; other tags need countA to be zero.
        /// </summary>
        public override bool Accepts(Marker d)
        {
            ObservableOperation self = this;
            bool result;
            if (d.Tag == 1)
            {
                if (self.inner.IsSettled)
                {
                    result = self.IsBIdle();
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                if (self.inner.IsSettled)
                {
                    result = self.IsAIdle();
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }

        public override bool IsReady
        {
            get
            {
                return this.inner.IsReady;
            }
        }

        /// <summary>
        /// From outside, settled means only that countA is zero. The inner recorder's own IsSettled
        /// is checked separately in Accepts and Raise.
        /// </summary>
        public bool IsSettled
        {
            get
            {
                return this.IsAIdle();
            }
        }

        public bool IsChanging
        {
            get
            {
                return this.inner.IsChanging;
            }
        }

        /// <summary>
        /// A Tag 1 scope increments both counters; other tags increment only countA. So countA is
        /// nonzero while any scope is open. Finish must be called with the same tag as Begin, or
        /// the two counters drift apart.
        /// </summary>
        public override void Begin(Marker d)
        {
            ObservableOperation self = this;
            if (d.Tag == 1)
            {
                self.IncrementB();
                self.IncrementA();
            }
            else
            {
                self.IncrementA();
            }
        }

        public override void Finish(Marker d)
        {
            ObservableOperation self = this;
            if (d.Tag == 1)
            {
                self.DecrementB();
                self.DecrementA();
            }
            else
            {
                self.DecrementA();
            }
        }

        public void BeginDefault()
        {
            this.Begin(Marker.Default);
        }

        public void FinishDefault()
        {
            this.Finish(Marker.Default);
        }

        /// <summary>
        /// Nothing is recorded unless the inner recorder is settled.
        /// </summary>
        public override void Raise(IOperationSource d)
        {
            ObservableOperation self = this;
            bool flag = self.inner.IsSettled;
            if (flag)
            {
                bool flag2;
                // A source is admitted when it is ready and countA is zero, or when it is complete
                // and countB is zero. The second case lets a complete source through while only
                // non-Tag 1 scopes are open.
                if (d.IsReady() && self.IsAIdle())
                {
                    flag2 = true;
                }
                else
                {
                    if (d.IsComplete())
                    {
                        flag2 = self.IsBIdle();
                    }
                    else
                    {
                        flag2 = false;
                    }
                }
                bool flag3 = flag2;
                if (flag3)
                {
                    // Append, end and close sources become records through Enqueue. Enqueue passes
                    // a record on only when countA is zero, so a source admitted through the
                    // countB case is not queued.
                    if (d is AppendSource)
                    {
                        AppendSource f = (AppendSource)d;
                        this.Enqueue(new AppendTextRecord(f.Text, f.IsAppend));
                        return;
                    }
                    if (d is EndSource)
                    {
                        EndSource h = (EndSource)d;
                        this.Enqueue(new EndRecord(h.IsPrepend));
                        return;
                    }
                    if (d is CloseSource)
                    {
                        this.Enqueue(new MarkerRecord());
                        return;
                    }
                    // Other sources are snapshotted as the step CreateFor builds for the document.
                    // The snapshot goes to the inner recorder directly, without the countA check
                    // in Enqueue.
                    ChangeSnapshot x = new ChangeSnapshot(d.CreateFor(this.document), d.IsReady(), d.IsComplete());
                    self.inner.Enqueue(x);
                    // The step's Weight decides how many filler records follow: Weight minus one.
                    // Weight 3 gives two fillers (num 2 and 3), and Weight 1, the PatchStepBase
                    // default, gives none.
                    int num = 2;
                    int num2 = x.Stack.Weight;
                    bool flag4 = num2 >= num;
                    if (flag4)
                    {
                        do
                        {
                            self.inner.Enqueue(new FillerRecord());
                            num++;
                        } while (num != num2 + 1);
                    }
                }
            }
        }

        /// <summary>
        /// The record is dropped silently while any scope keeps countA above zero.
        /// </summary>
        public void Enqueue(IUndoable d)
        {
            ObservableOperation self = this;
            bool flag = self.IsAIdle();
            if (flag)
            {
                self.inner.Enqueue(d);
            }
        }

        IRecorder IRecorder.Inner
        {
            get
            {
                return this.inner.Inner;
            }
        }

        bool IRecorder.IsSettled
        {
            get
            {
                return this.IsAIdle();
            }
        }

        bool IRecorder.IsChanging
        {
            get
            {
                return this.inner.IsChanging;
            }
        }

        bool IRecorder.IsReady
        {
            get
            {
                return this.IsReady;
            }
        }

        void IRecorder.Enqueue(IUndoable d)
        {
            this.Enqueue(d);
        }

        void IRecorder.BeginDefault()
        {
            this.Begin(Marker.Default);
        }

        void IRecorder.FinishDefault()
        {
            this.Finish(Marker.Default);
        }

        /// <summary>
        /// The counters are plain fields with no floor, so the counts stay right only if every
        /// Begin is matched by a Finish.
        /// </summary>
        internal void IncrementA()
        {
            this.countA = this.countA + 1;
        }

        internal void IncrementB()
        {
            this.countB = this.countB + 1;
        }

        internal void DecrementA()
        {
            this.countA = this.countA - 1;
        }

        internal void DecrementB()
        {
            this.countB = this.countB - 1;
        }

        internal bool IsAIdle()
        {
            return this.countA == 0;
        }

        internal bool IsBIdle()
        {
            return this.countB == 0;
        }
    }
}
