// Stands in for the outside simulation library Simulation.Qualeto: only the members that the
// project's code calls, written from those callers.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Simulation.Qualeto.Blocks
{
    /// <summary>A transact's process that waits for a resource, in the order of priority, then arrival.</summary>
    internal sealed class Waiter
    {
        private static long counter;

        internal Waiter(TransactId transact, ProcId pid, int priority, double time, Func<Point, Unit> grant)
        {
            Transact = transact;
            Pid = pid;
            Priority = priority;
            Time = time;
            Grant = grant;
            Seq = ++counter;
        }

        internal TransactId Transact { get; }

        internal ProcId Pid { get; }

        internal int Priority { get; }

        internal double Time { get; }

        internal long Seq { get; }

        internal int Count { get; set; } = 1;

        internal object Tag { get; set; }

        internal Func<Point, Unit> Grant { get; }

        internal bool Granted { get; set; }
    }

    /// <summary>The list of waiters, ordered by priority first and then by arrival.</summary>
    internal sealed class WaitList
    {
        private readonly List<Waiter> items = new List<Waiter>();

        internal int Count => items.Count;

        internal IEnumerable<Waiter> Items => items;

        internal void Add(Waiter w, bool lifo = false)
        {
            int i = lifo
                ? items.FindIndex(x => x.Priority <= w.Priority)
                : items.FindIndex(x => x.Priority < w.Priority);
            if (i < 0)
                items.Add(w);
            else
                items.Insert(i, w);
        }

        internal void Insert(int index, Waiter w) => items.Insert(index, w);

        internal bool Remove(Waiter w) => items.Remove(w);

        internal Waiter First => items.Count > 0 ? items[0] : null;

        internal Waiter At(int index) => items[index];

        /// <summary>Suspends the process in this list; a cancelled process leaves the list and goes to its cancel continuation.</summary>
        internal Unit Wait<T>(Waiter w, ContParams<T> c, T value, Point p, Action<Point> onLeave = null, bool lifo = false)
        {
            Add(w, lifo);
            w.Pid.Suspend(FuncConvert.FromFunc<Point, Unit>(q =>
            {
                if (!w.Granted)
                {
                    Remove(w);
                    onLeave?.Invoke(q);
                }
                return ProcModule.Resume(c, value, q);
            }));
            return null;
        }

        /// <summary>Takes the waiter off the list and lets its process go on at the point.</summary>
        internal Unit Release(Waiter w, Point p)
        {
            Remove(w);
            w.Granted = true;
            return w.Pid.Wake(p);
        }
    }

    /// <summary>A counter of a value that changes in time, with its time statistics.</summary>
    internal sealed class Counter
    {
        internal int Value { get; private set; }

        internal TimingStats<int> Stats { get; private set; } = TimingStatsModule.EmptyInt32s;

        internal void Set(int value, double time)
        {
            Value = value;
            Stats = Stats.Add(time, value);
        }

        internal void Start(int value, double time) => Set(value, time);
    }

    /// <summary>The statistical queue of the blocks QUEUE and DEPART: it counts, it does not hold.</summary>
    public sealed class Queue
    {
        private readonly Dictionary<TransactId, List<(double Time, int Count)>> entries = new Dictionary<TransactId, List<(double, int)>>();
        private readonly Counter content = new Counter();

        internal Queue(double startTime)
        {
            content.Start(0, startTime);
        }

        internal int Content => content.Value;

        internal TimingStats<int> ContentStats => content.Stats;

        internal int EnqueueCount { get; private set; }

        internal int ZeroEntryEnqueueCount { get; private set; }

        internal SamplingStats<double> WaitTime { get; private set; } = SamplingStatsModule.EmptyDoubles;

        internal SamplingStats<double> NonZeroEntryWaitTime { get; private set; } = SamplingStatsModule.EmptyDoubles;

        internal void Enqueue(TransactId id, int count, double time)
        {
            if (!entries.TryGetValue(id, out List<(double, int)> list))
                entries[id] = list = new List<(double, int)>();
            list.Add((time, count));
            EnqueueCount += count;
            content.Set(content.Value + count, time);
        }

        internal void Dequeue(TransactId id, int count, double time)
        {
            if (!entries.TryGetValue(id, out List<(double Time, int Count)> list) || list.Count == 0)
                throw new InvalidOperationException("The transact has not entered the queue.");
            int left = count;
            while (left > 0 && list.Count > 0)
            {
                (double Time, int Count) entry = list[0];
                int taken = Math.Min(left, entry.Count);
                double wait = time - entry.Time;
                for (int i = 0; i < taken; i++)
                {
                    WaitTime = WaitTime.Add(wait);
                    if (wait > 0)
                        NonZeroEntryWaitTime = NonZeroEntryWaitTime.Add(wait);
                    else
                        ZeroEntryEnqueueCount++;
                }
                left -= taken;
                if (taken == entry.Count)
                    list.RemoveAt(0);
                else
                    list[0] = (entry.Time, entry.Count - taken);
            }
            if (list.Count == 0)
                entries.Remove(id);
            content.Set(content.Value - (count - left), time);
        }
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class QueueModule
    {
        public static Eventive<Queue> Create() => new Eventive<Queue>(FuncConvert.FromFunc<Point, Queue>(p => new Queue(p.Time)));

        public static Eventive<Unit> Enqueue(TransactId id, int count, Queue queue) =>
            new Eventive<Unit>(FuncConvert.FromFunc<Point, Unit>(p =>
            {
                queue.Enqueue(id, count, p.Time);
                return null;
            }));

        public static Eventive<Unit> Dequeue(TransactId id, int count, Queue queue) =>
            new Eventive<Unit>(FuncConvert.FromFunc<Point, Unit>(p =>
            {
                queue.Dequeue(id, count, p.Time);
                return null;
            }));

        public static Eventive<int> Content(Queue queue) => Read(() => queue.Content);

        public static Eventive<TimingStats<int>> ContentStats(Queue queue) => Read(() => queue.ContentStats);

        public static Eventive<int> EnqueueCount(Queue queue) => Read(() => queue.EnqueueCount);

        public static Eventive<int> ZeroEntryEnqueueCount(Queue queue) => Read(() => queue.ZeroEntryEnqueueCount);

        public static Eventive<SamplingStats<double>> WaitTime(Queue queue) => Read(() => queue.WaitTime);

        public static Eventive<SamplingStats<double>> NonZeroEntryWaitTime(Queue queue) => Read(() => queue.NonZeroEntryWaitTime);

        internal static Eventive<T> Read<T>(Func<T> f) => new Eventive<T>(FuncConvert.FromFunc<Point, T>(p => f()));
    }

    /// <summary>A facility: one transact at a time owns it; others wait, or preempt it.</summary>
    public sealed class Facility<T>
    {
        private readonly Counter count = new Counter();
        private readonly Counter utilisation = new Counter();
        private readonly Counter queueCount = new Counter();
        private readonly WaitList delayed = new WaitList();
        private readonly HashSet<TransactId> removed = new HashSet<TransactId>();
        private readonly List<(Transact<T> Transact, double Remaining, ProcId Pid, ContParams<Unit> Hold)> interrupted = new List<(Transact<T>, double, ProcId, ContParams<Unit>)>();
        private double ownerTime;
        private double waitTotal;
        private double holdingTotal;

        internal Facility(double startTime)
        {
            count.Start(1, startTime);
            utilisation.Start(0, startTime);
            queueCount.Start(0, startTime);
        }

        internal Transact<T> Owner { get; private set; }

        internal int CaptureCount { get; private set; }

        internal SamplingStats<double> WaitTime { get; private set; } = SamplingStatsModule.EmptyDoubles;

        internal SamplingStats<double> HoldingTime { get; private set; } = SamplingStatsModule.EmptyDoubles;

        internal int Count => count.Value;

        internal TimingStats<int> CountStats => count.Stats;

        internal int UtilisationCount => utilisation.Value;

        internal TimingStats<int> UtilisationCountStats => utilisation.Stats;

        internal int QueueCount => queueCount.Value;

        internal TimingStats<int> QueueCountStats => queueCount.Stats;

        internal double TotalWaitTime => waitTotal;

        internal double TotalHoldingTime => holdingTotal;

        internal bool IsInterrupted => interrupted.Count > 0;

        private void Capture(Transact<T> transact, double time, double waitedSince)
        {
            Owner = transact;
            ownerTime = time;
            CaptureCount++;
            count.Set(0, time);
            utilisation.Set(1, time);
            double wait = time - waitedSince;
            waitTotal += wait;
            WaitTime = WaitTime.Add(wait);
        }

        private void Free(double time)
        {
            double holding = time - ownerTime;
            holdingTotal += holding;
            HoldingTime = HoldingTime.Add(holding);
            Owner = null;
            count.Set(1, time);
            utilisation.Set(0, time);
        }

        internal Unit Seize(Transact<T> transact, ProcId pid, ContParams<Unit> c, Point p)
        {
            if (Owner == null && interrupted.Count == 0 && delayed.Count == 0)
            {
                Capture(transact, p.Time, p.Time);
                return ProcModule.Resume<Unit>(c, null, p);
            }
            double since = p.Time;
            Waiter w = null;
            w = new Waiter(transact.TransactId, pid, transact.TransactId.Priority, p.Time, q =>
            {
                Capture(transact, q.Time, since);
                return null;
            });
            queueCount.Set(queueCount.Value + 1, p.Time);
            return delayed.Wait(w, c, null, p, q => queueCount.Set(queueCount.Value - 1, q.Time));
        }

        internal void Release(TransactId id, Point p)
        {
            if (removed.Remove(id) && (Owner == null || Owner.TransactId != id))
                return;
            int preempted = interrupted.FindIndex(x => x.Transact.TransactId == id);
            if (preempted >= 0 && (Owner == null || Owner.TransactId != id))
            {
                interrupted.RemoveAt(preempted);
                GiveNext(p);
                return;
            }
            if (Owner == null || Owner.TransactId != id)
                throw new InvalidOperationException("The transact does not own the facility.");
            Free(p.Time);
            GiveNext(p);
        }

        private void GiveNext(Point p)
        {
            if (Owner != null)
                return;
            if (interrupted.Count > 0)
            {
                var last = interrupted[interrupted.Count - 1];
                interrupted.RemoveAt(interrupted.Count - 1);
                Owner = last.Transact;
                ownerTime = p.Time;
                count.Set(0, p.Time);
                utilisation.Set(1, p.Time);
                if (last.Hold != null && !last.Pid.IsCancelled)
                    ProcModule.Invoke(ProcModule.Hold(last.Remaining), last.Pid, last.Hold, p);
                return;
            }
            Waiter w = delayed.First;
            if (w == null)
                return;
            queueCount.Set(queueCount.Value - 1, p.Time);
            w.Grant(p);
            delayed.Release(w, p);
        }

        /// <summary>
        /// Takes the facility from its owner for the transact. With priority mode, an owner of the
        /// same or a higher priority is not preempted and the transact waits. With a transfer, the
        /// owner's process ends and the transact goes on in the transfer block with the rest of
        /// its hold time; without one, its hold is suspended until it regains the facility. In
        /// remove mode the owner is out of contention for the facility; without a transfer it
        /// then goes on holding without it.
        /// </summary>
        internal Unit Preempt(Transact<T> transact, bool priorityMode, bool removeMode, Action<Transact<T>, double, Point> transfer, ProcId pid, ContParams<Unit> c, Point p)
        {
            if (Owner == null)
            {
                Capture(transact, p.Time, p.Time);
                return ProcModule.Resume<Unit>(c, null, p);
            }
            if (priorityMode && Owner.TransactId.Priority >= transact.TransactId.Priority)
                return Seize(transact, pid, c, p);
            Transact<T> owner = Owner;
            ProcId ownerPid = owner.TransactId.Process;
            bool holding = ownerPid != null && ownerPid.HoldUntil.HasValue;
            double remaining = holding ? Math.Max(0.0, ownerPid.HoldUntil.Value - p.Time) : 0.0;
            ContParams<Unit> hold = holding && (transfer != null || !removeMode) ? ownerPid.SuspendHold() : null;
            Free(p.Time);
            Capture(transact, p.Time, p.Time);
            if (removeMode)
                removed.Add(owner.TransactId);
            else
                interrupted.Add((owner, remaining, transfer == null ? ownerPid : null, transfer == null ? hold : null));
            if (transfer != null)
            {
                ownerPid?.Cancel(p);
                transfer(owner, remaining, p);
            }
            return ProcModule.Resume<Unit>(c, null, p);
        }

        internal void Return(TransactId id, Point p)
        {
            Release(id, p);
        }
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class FacilityModule
    {
        public static Eventive<Facility<T>> Create<T>() => new Eventive<Facility<T>>(FuncConvert.FromFunc<Point, Facility<T>>(p => new Facility<T>(p.Time)));

        public static Proc<Unit> Seize<T>(Transact<T> transact, Facility<T> facility) =>
            ProcModule.Create<Unit>((pid, c, p) => facility.Seize(transact, pid, c, p));

        public static Eventive<Unit> Release<T>(Transact<T> transact, Facility<T> facility) =>
            new Eventive<Unit>(FuncConvert.FromFunc<Point, Unit>(p =>
            {
                facility.Release(transact.TransactId, p);
                return null;
            }));

        public static Eventive<Unit> Return_<T>(Transact<T> transact, Facility<T> facility) =>
            new Eventive<Unit>(FuncConvert.FromFunc<Point, Unit>(p =>
            {
                facility.Return(transact.TransactId, p);
                return null;
            }));

        public static Eventive<bool> IsInterrupted<T>(Facility<T> facility) => QueueModule.Read(() => facility.IsInterrupted);

        public static Eventive<int> Count<T>(Facility<T> facility) => QueueModule.Read(() => facility.Count);

        public static Eventive<TimingStats<int>> CountStats<T>(Facility<T> facility) => QueueModule.Read(() => facility.CountStats);

        public static Eventive<int> CaptureCount<T>(Facility<T> facility) => QueueModule.Read(() => facility.CaptureCount);

        public static Eventive<int> UtilisationCount<T>(Facility<T> facility) => QueueModule.Read(() => facility.UtilisationCount);

        public static Eventive<TimingStats<int>> UtilisationCountStats<T>(Facility<T> facility) => QueueModule.Read(() => facility.UtilisationCountStats);

        public static Eventive<int> QueueCount<T>(Facility<T> facility) => QueueModule.Read(() => facility.QueueCount);

        public static Eventive<TimingStats<int>> QueueCountStats<T>(Facility<T> facility) => QueueModule.Read(() => facility.QueueCountStats);

        public static Eventive<double> TotalWaitTime<T>(Facility<T> facility) => QueueModule.Read(() => facility.TotalWaitTime);

        public static Eventive<SamplingStats<double>> WaitTime<T>(Facility<T> facility) => QueueModule.Read(() => facility.WaitTime);

        public static Eventive<double> TotalHoldingTime<T>(Facility<T> facility) => QueueModule.Read(() => facility.TotalHoldingTime);

        public static Eventive<SamplingStats<double>> HoldingTime<T>(Facility<T> facility) => QueueModule.Read(() => facility.HoldingTime);
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class FacilityExtraModule
    {
        /// <summary>Preempts the facility for the transact; the preempted owner waits to regain it.</summary>
        public static Proc<Unit> PreemptMap(Transact<FSharpMap<string, object>> transact, bool priorityMode, bool removeMode, Facility<FSharpMap<string, object>> facility) =>
            ProcModule.Create<Unit>((pid, c, p) => facility.Preempt(transact, priorityMode, removeMode, null, pid, c, p));

        /// <summary>
        /// Preempts the facility for the transact; the preempted owner goes on in the transfer
        /// block, with the rest of its hold time under the given attribute name when there is one.
        /// </summary>
        public static Proc<Unit> PreemptMapViaTransfer(Transact<FSharpMap<string, object>> transact, bool priorityMode, bool removeMode,
            Block<Transact<FSharpMap<string, object>>, Unit> transfer, string remainingName, Facility<FSharpMap<string, object>> facility) =>
            ProcModule.Create<Unit>((pid, c, p) => facility.Preempt(transact, priorityMode, removeMode, (owner, remaining, q) =>
            {
                FSharpMap<string, object> value = string.IsNullOrEmpty(remainingName) ? owner.Value : owner.Value.Add(remainingName, remaining);
                Transact<FSharpMap<string, object>> moved = new Transact<FSharpMap<string, object>>(owner.TransactId, value);
                ProcModule.Start(BlockModule.Run(moved, transfer), new ProcId(), q);
            }, pid, c, p));
    }
}
