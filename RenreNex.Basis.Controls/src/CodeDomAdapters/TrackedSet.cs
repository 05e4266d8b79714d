/*
 * Tracks a changing set of DataUnit members through counters driven by EventHost notifications,
 * and raises events when an all-or-none condition flips. Booting and booted notifications add and
 * remove members. Child and sibling notifications move the opened count, leave and dispose
 * notifications move the started count, and units at level Direction.Value1 move a depth counter.
 * OnOpened fires when AllStarted changes, OnOpening when AllClosed changes, OnBegin when IsDeep
 * changes, and OnFinish when the suspended flag changes. Four lazily created views filter the
 * subclass's GetSnapshot by a predicate but report Count from the counters.
 */
using System;
using System.Collections;
using ModelGraph;

namespace CodeDomAdapters
{
    public abstract class TrackedSet : EventHost
    {
        /// <summary>
        /// Each view is created on first request and cached, so repeated calls to its getter return
        /// the same instance.
        /// </summary>
        private ModelCollection openedView;
        private ModelCollection closedView;
        private ModelCollection startedView;
        private ModelCollection stoppedView;
        /// <summary>
        /// startedCount and openedCount are compared against totalCount for AllStarted and
        /// AllClosed. AddMember and RemoveMember change startedCount and totalCount but never
        /// openedCount.
        /// </summary>
        private int startedCount;
        private int openedCount;
        private int totalCount;
        /// <summary>
        /// Counts units at level Direction.Value1 that have booted in but not yet booted out;
        /// IsDeep and OnBegin compare twice this value with 22.
        /// </summary>
        private int depth;
        private bool suspended;

        protected TrackedSet()
        {
        }

        public abstract ModelCollection GetSnapshot();

        public virtual object Transform(object value)
        {
            return null;
        }

        public ModelCollection GetOpenedView()
        {
            if (openedView == null)
            {
                openedView = new OpenedView(this);
            }
            return openedView;
        }

        public ModelCollection GetClosedView()
        {
            if (closedView == null)
            {
                closedView = new ClosedView(this);
            }
            return closedView;
        }

        public ModelCollection GetStartedView()
        {
            if (startedView == null)
            {
                startedView = new StartedView(this);
            }
            return startedView;
        }

        public ModelCollection GetStoppedView()
        {
            if (stoppedView == null)
            {
                stoppedView = new StoppedView(this);
            }
            return stoppedView;
        }

        public bool AllStarted()
        {
            return startedCount == totalCount;
        }

        public bool AllClosed()
        {
            return openedCount == totalCount;
        }

        /// <summary>
        /// True once depth reaches 11, since 2 * 11 = 22; IncrementDepth and DecrementDepth raise
        /// OnBegin exactly when this result changes.
        /// </summary>
        public bool IsDeep()
        {
            return 2 * depth >= 22;
        }

        public bool IsSuspended()
        {
            return suspended;
        }

        /// <summary>
        /// Resume and Suspend raise OnFinish only on a real change of the flag, so repeated calls
        /// are silent. Suspend runs on every membership change and every dispose notification, and
        /// only Resume clears the flag.
        /// </summary>
        public void Resume()
        {
            if (suspended)
            {
                suspended = false;
                OnFinish(this);
            }
        }

        protected void Suspend()
        {
            if (!suspended)
            {
                suspended = true;
                OnFinish(this);
            }
        }

        protected override void OnNodeChildAdded(DataUnit unit)
        {
            base.OnNodeChildAdded(unit);
            IncrementOpened();
        }

        protected override void OnNodeChildRemoved(DataUnit unit)
        {
            base.OnNodeChildRemoved(unit);
            DecrementOpened();
        }

        protected override void OnNodeSiblingAdded(DataUnit unit)
        {
            base.OnNodeSiblingAdded(unit);
            IncrementOpened();
        }

        protected override void OnNodeSiblingRemoved(DataUnit unit)
        {
            base.OnNodeSiblingRemoved(unit);
            DecrementOpened();
        }

        protected override void OnBooting(DataUnit unit)
        {
            base.OnBooting(unit);
            // HasValue decides whether the new member already counts as started.
            AddMember(DataUnit.HasValue(unit));
            if (unit.GetContext().GetLevel() == Direction.Value1)
            {
                IncrementDepth();
            }
        }

        protected override void OnBooted(DataUnit unit)
        {
            base.OnBooted(unit);
            RemoveMember(DataUnit.HasValue(unit));
            if (unit.GetContext().GetLevel() == Direction.Value1)
            {
                DecrementDepth();
            }
        }

        protected override void OnNodeLeft(DataUnit unit)
        {
            base.OnNodeLeft(unit);
            if (DataUnit.HasValue(unit) && DataUnit.IsFlagged(unit))
            {
                DecrementStarted();
            }
        }

        protected override void OnNodeDisposed(DataUnit unit)
        {
            base.OnNodeDisposed(unit);
            // A flagged unit with a value is counted as started again here, reversing the
            // decrement made in OnNodeLeft.
            if (DataUnit.HasValue(unit) && DataUnit.IsFlagged(unit))
            {
                IncrementStarted();
            }
            Suspend();
        }

        private void IncrementDepth()
        {
            depth++;
            // Example: depth going from 10 to 11 gives 2 * 11 = 22 and raises OnBegin as IsDeep
            // turns true.
            if (2 * depth == 22)
            {
                OnBegin(this);
            }
        }

        private void DecrementDepth()
        {
            int previousDepth = depth;
            depth--;
            // Tests the depth before the decrement, so going from 11 to 10 raises OnBegin as
            // IsDeep turns false.
            if (2 * previousDepth == 22)
            {
                OnBegin(this);
            }
        }

        /// <summary>
        /// Comparisons use the total before the increment. An unstarted new member added while
        /// startedCount equalled the old total ends AllStarted and raises OnOpened; a started
        /// member keeps both counts equal and raises nothing. Likewise, 3 opened of 3 becoming 3 of
        /// 4 raises OnOpening.
        /// </summary>
        private void AddMember(bool started)
        {
            int previousCount = totalCount;
            totalCount++;
            if (started)
            {
                startedCount++;
            }
            else if (startedCount == previousCount)
            {
                OnOpened(this);
            }
            if (openedCount == previousCount)
            {
                OnOpening(this);
            }
            Suspend();
        }

        private void RemoveMember(bool started)
        {
            // Comparisons use the total after removal. Removing an unstarted member so that 3
            // started of 4 becomes 3 of 3 makes AllStarted true and raises OnOpened.
            totalCount--;
            int currentCount = totalCount;
            if (started)
            {
                startedCount--;
            }
            else if (startedCount == currentCount)
            {
                OnOpened(this);
            }
            if (openedCount == currentCount)
            {
                OnOpening(this);
            }
            Suspend();
        }

        private void IncrementOpened()
        {
            openedCount++;
            if (openedCount == totalCount)
            {
                OnOpening(this);
            }
        }

        private void DecrementOpened()
        {
            int previousCount = openedCount;
            openedCount--;
            // Compares the old count, so OnOpening fires only when the set stops being fully
            // opened.
            if (previousCount == totalCount)
            {
                OnOpening(this);
            }
        }

        private void IncrementStarted()
        {
            startedCount++;
            if (startedCount == totalCount)
            {
                OnOpened(this);
            }
        }

        /// <summary>
        /// Follows the same pattern as DecrementOpened, applied to AllStarted and OnOpened.
        /// </summary>
        private void DecrementStarted()
        {
            int previousCount = startedCount;
            startedCount--;
            if (previousCount == totalCount)
            {
                OnOpened(this);
            }
        }

        /// <summary>
        /// Live views over the owner. Enumeration filters a fresh GetSnapshot each time, while
        /// Count reads the owner's counters in constant time.
        /// </summary>
        private abstract class FilteredView : ModelCollection, ITermSequence, IEnumerable, ICollection
        {
            protected readonly TrackedSet owner;
            protected readonly TermPredicate filter;

            public FilteredView(TrackedSet owner, TermPredicate filter)
            {
                this.owner = owner;
                this.filter = filter;
            }

            public abstract int Count { get; }

            public bool IsSynchronized
            {
                get { return false; }
            }

            public object SyncRoot
            {
                get { return owner; }
            }

            /// <summary>
            /// Writes the filtered units into consecutive slots starting at index. The enumerator
            /// is disposed in finally if it implements IDisposable, even when SetValue throws for a
            /// short array.
            /// </summary>
            public void CopyTo(Array array, int index)
            {
                ITermEnumerator enumerator = GetTermEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        DataUnit unit = enumerator.Current();
                        array.SetValue(unit, index++);
                    }
                }
                finally
                {
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }

            public ITermEnumerator GetTermEnumerator()
            {
                return new FilterEnumerator(owner.GetSnapshot().GetTermEnumerator(), filter);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return new FilterEnumerator(owner.GetSnapshot().GetTermEnumerator(), filter);
            }
        }

        private class OpenedView : FilteredView
        {
            public OpenedView(TrackedSet owner)
                : base(owner, new TermPredicate(DataUnit.IsKeyed))
            {
            }

            public override int Count
            {
                get { return owner.openedCount; }
            }
        }

        private class ClosedView : FilteredView
        {
            public ClosedView(TrackedSet owner)
                : base(owner, new TermPredicate(DataUnit.IsUnkeyed))
            {
            }

            public override int Count
            {
                // Example: totalCount 5 and openedCount 3 give a closed count of 2.
                get { return owner.totalCount - owner.openedCount; }
            }
        }

        private class StartedView : FilteredView
        {
            public StartedView(TrackedSet owner)
                : base(owner, new TermPredicate(DataUnit.HasValue))
            {
            }

            public override int Count
            {
                get { return owner.startedCount; }
            }
        }

        private class StoppedView : FilteredView
        {
            public StoppedView(TrackedSet owner)
                : base(owner, new TermPredicate(DataUnit.HasNoValue))
            {
            }

            public override int Count
            {
                get { return owner.totalCount - owner.startedCount; }
            }
        }

        private class FilterEnumerator : ITermEnumerator, IEnumerator
        {
            private ITermEnumerator source;
            private TermPredicate filter;

            public FilterEnumerator(ITermEnumerator source, TermPredicate filter)
            {
                this.source = source;
                this.filter = filter;
            }

            public void Reset()
            {
                source.Reset();
            }

            /// <summary>
            /// Skips source units that fail the filter and returns false once the source is
            /// exhausted. Current just reads the source, so it is meaningful only after a true
            /// result.
            /// </summary>
            public bool MoveNext()
            {
                while (source.MoveNext())
                {
                    if (filter(source.Current()))
                    {
                        return true;
                    }
                }
                return false;
            }

            public DataUnit Current()
            {
                return source.Current();
            }

            object IEnumerator.Current
            {
                get { return source.Current(); }
            }
        }
    }
}
