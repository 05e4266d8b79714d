// Stands in for the outside simulation library Simulation.Qualeto: only the members that the
// project's code calls, written from those callers.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Simulation.Qualeto.Blocks
{
    /// <summary>A storage of units: transacts enter taking units and leave giving them back.</summary>
    public sealed class Storage
    {
        private readonly Counter content = new Counter();
        private readonly Counter utilisation = new Counter();
        private readonly Counter queueCount = new Counter();
        private readonly WaitList delayed = new WaitList();
        private double waitTotal;
        private double usedArea;
        private double lastTime;

        internal Storage(int capacity, double startTime)
        {
            if (capacity <= 0)
                throw new ArgumentException("The storage capacity must be positive.");
            Capacity = capacity;
            content.Start(capacity, startTime);
            utilisation.Start(0, startTime);
            queueCount.Start(0, startTime);
            lastTime = startTime;
        }

        internal int Capacity { get; }

        /// <summary>The units available.</summary>
        internal int Content => content.Value;

        internal TimingStats<int> ContentStats => content.Stats;

        /// <summary>The units in use.</summary>
        internal int ContentUtilisation => utilisation.Value;

        internal TimingStats<int> ContentUtilisationStats => utilisation.Stats;

        /// <summary>The number of entries.</summary>
        internal int UseCount { get; private set; }

        /// <summary>The units taken by all the entries.</summary>
        internal int UsedContent { get; private set; }

        internal int QueueCount => queueCount.Value;

        internal TimingStats<int> QueueCountStats => queueCount.Stats;

        internal double TotalWaitTime => waitTotal;

        internal SamplingStats<double> WaitTime { get; private set; } = SamplingStatsModule.EmptyDoubles;

        /// <summary>The mean time a unit is held.</summary>
        internal double AverageHoldingTime(double now)
        {
            double area = usedArea + ContentUtilisation * (now - lastTime);
            return UsedContent == 0 ? double.NaN : area / UsedContent;
        }

        private void SetUsed(int used, double time)
        {
            usedArea += ContentUtilisation * (time - lastTime);
            lastTime = time;
            utilisation.Set(used, time);
            content.Set(Capacity - used, time);
        }

        internal Unit Enter(TransactId id, int units, ProcId pid, ContParams<Unit> c, Point p)
        {
            if (units > Capacity)
                return FSharpFunc<Exception, Point>.InvokeFast(c.Aux.ECont, new InvalidOperationException("The storage is smaller than the units requested."), p);
            if (delayed.Count == 0 && Content >= units)
            {
                Take(units, p.Time, p.Time);
                return ProcModule.Resume<Unit>(c, null, p);
            }
            double since = p.Time;
            Waiter w = new Waiter(id, pid, id.Priority, p.Time, q =>
            {
                Take(units, q.Time, since);
                return null;
            }) { Count = units };
            queueCount.Set(queueCount.Value + 1, p.Time);
            return delayed.Wait(w, c, null, p, q => queueCount.Set(queueCount.Value - 1, q.Time));
        }

        private void Take(int units, double time, double since)
        {
            UseCount++;
            UsedContent += units;
            SetUsed(ContentUtilisation + units, time);
            double wait = time - since;
            waitTotal += wait;
            WaitTime = WaitTime.Add(wait);
        }

        internal void Leave(int units, Point p)
        {
            if (units > ContentUtilisation)
                throw new InvalidOperationException("More units leave the storage than are in use.");
            SetUsed(ContentUtilisation - units, p.Time);
            while (delayed.First is Waiter w && Content >= w.Count)
            {
                queueCount.Set(queueCount.Value - 1, p.Time);
                w.Grant(p);
                delayed.Release(w, p);
            }
        }
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class StorageModule
    {
        public static Eventive<Storage> Create(int capacity) =>
            new Eventive<Storage>(FuncConvert.FromFunc<Point, Storage>(p => new Storage(capacity, p.Time)));

        public static Proc<Unit> Enter<T>(Transact<T> transact, int units, Storage storage) =>
            ProcModule.Create<Unit>((pid, c, p) => storage.Enter(transact.TransactId, units, pid, c, p));

        public static Eventive<Unit> Leave(int units, Storage storage) =>
            new Eventive<Unit>(FuncConvert.FromFunc<Point, Unit>(p =>
            {
                storage.Leave(units, p);
                return null;
            }));

        public static int Capacity(Storage storage) => storage.Capacity;

        public static Eventive<int> Content(Storage storage) => QueueModule.Read(() => storage.Content);

        public static Eventive<TimingStats<int>> ContentStats(Storage storage) => QueueModule.Read(() => storage.ContentStats);

        public static Eventive<int> UseCount(Storage storage) => QueueModule.Read(() => storage.UseCount);

        public static Eventive<int> UsedContent(Storage storage) => QueueModule.Read(() => storage.UsedContent);

        public static Eventive<int> ContentUtilisation(Storage storage) => QueueModule.Read(() => storage.ContentUtilisation);

        public static Eventive<TimingStats<int>> ContentUtilisationStats(Storage storage) => QueueModule.Read(() => storage.ContentUtilisationStats);

        public static Eventive<int> QueueCount(Storage storage) => QueueModule.Read(() => storage.QueueCount);

        public static Eventive<TimingStats<int>> QueueCountStats(Storage storage) => QueueModule.Read(() => storage.QueueCountStats);

        public static Eventive<double> TotalWaitTime(Storage storage) => QueueModule.Read(() => storage.TotalWaitTime);

        public static Eventive<SamplingStats<double>> WaitTime(Storage storage) => QueueModule.Read(() => storage.WaitTime);

        public static Eventive<double> AverageHoldingTime(Storage storage) =>
            new Eventive<double>(FuncConvert.FromFunc<Point, double>(p => storage.AverageHoldingTime(p.Time)));
    }

    /// <summary>The order in which a chain lets its transacts out.</summary>
    internal enum ChainOrder
    {
        Fcfs,
        Lcfs,
        Siro,
        Priorities
    }

    /// <summary>A user chain: transacts wait in it until another transact unlinks them.</summary>
    public sealed class LinkChain<T>
    {
        private readonly WaitList items = new WaitList();
        private readonly Counter queueCount = new Counter();
        private readonly ChainOrder order;
        private double waitTotal;

        internal LinkChain(ChainOrder order, double startTime)
        {
            this.order = order;
            queueCount.Start(0, startTime);
        }

        internal int QueueCount => queueCount.Value;

        internal TimingStats<int> QueueCountStats => queueCount.Stats;

        internal double TotalWaitTime => waitTotal;

        internal SamplingStats<double> WaitTime { get; private set; } = SamplingStatsModule.EmptyDoubles;

        internal double AverageResidenceTime(double now)
        {
            double total = waitTotal + items.Items.Sum(w => now - w.Time);
            int count = WaitTime.Count + items.Count;
            return count == 0 ? double.NaN : total / count;
        }

        internal Unit Link(Transact<T> transact, int priority, ProcId pid, ContParams<Unit> c, Point p)
        {
            Waiter w = new Waiter(transact.TransactId, pid, order == ChainOrder.Priorities ? priority : 0, p.Time, q => null) { Tag = transact };
            queueCount.Set(queueCount.Value + 1, p.Time);
            if (order == ChainOrder.Siro && items.Count > 0)
            {
                items.Insert(p.Run.Generator.UniformInt(0, items.Count), w);
                w.Pid.Suspend(FuncConvert.FromFunc<Point, Unit>(q =>
                {
                    if (!w.Granted)
                        Leave(w, q);
                    return ProcModule.Resume<Unit>(c, null, q);
                }));
                return null;
            }
            return items.Wait(w, c, null, p, q => Leave(w, q), order == ChainOrder.Lcfs);
        }

        private void Leave(Waiter w, Point p)
        {
            queueCount.Set(queueCount.Value - 1, p.Time);
            double wait = p.Time - w.Time;
            waitTotal += wait;
            WaitTime = WaitTime.Add(wait);
        }

        /// <summary>Takes out up to count transacts that satisfy the predicate; each goes on in the block when there is one.</summary>
        internal void Unlink(int count, Func<Transact<T>, bool> predicate, Block<Transact<T>, Unit> block, Point p)
        {
            List<Waiter> chosen = items.Items.Where(w => predicate((Transact<T>)w.Tag)).Take(Math.Max(0, count)).ToList();
            foreach (Waiter w in chosen)
            {
                items.Remove(w);
                w.Granted = true;
                Leave(w, p);
                if (block == null)
                {
                    w.Pid.Wake(p);
                }
                else
                {
                    w.Pid.Suspend(null);
                    ProcModule.Start(BlockModule.Run((Transact<T>)w.Tag, block), new ProcId(), p);
                }
            }
        }
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class LinkChainModule
    {
        private static Eventive<LinkChain<T>> Create<T>(ChainOrder order) =>
            new Eventive<LinkChain<T>>(FuncConvert.FromFunc<Point, LinkChain<T>>(p => new LinkChain<T>(order, p.Time)));

        public static Eventive<LinkChain<T>> CreateUsingFCFS<T>() => Create<T>(ChainOrder.Fcfs);

        public static Eventive<LinkChain<T>> CreateUsingLCFS<T>() => Create<T>(ChainOrder.Lcfs);

        public static Eventive<LinkChain<T>> CreateUsingSIRO<T>() => Create<T>(ChainOrder.Siro);

        public static Eventive<LinkChain<T>> CreateUsingPriorities<T>() => Create<T>(ChainOrder.Priorities);

        /// <summary>Puts the transact in the chain, where its process waits to be unlinked.</summary>
        public static Proc<Unit> Link<T>(Transact<T> transact, LinkChain<T> chain) =>
            ProcModule.Create<Unit>((pid, c, p) => chain.Link(transact, transact.TransactId.Priority, pid, c, p));

        /// <summary>Puts the transact in the chain under the given priority.</summary>
        public static Proc<Unit> LinkByPriority<T>(int priority, Transact<T> transact, LinkChain<T> chain) =>
            ProcModule.Create<Unit>((pid, c, p) => chain.Link(transact, priority, pid, c, p));

        /// <summary>Takes the first count transacts out of the chain; they go on in the block.</summary>
        public static Eventive<Unit> UnlinkN<T>(int count, Block<Transact<T>, Unit> block, LinkChain<T> chain) =>
            new Eventive<Unit>(FuncConvert.FromFunc<Point, Unit>(p =>
            {
                chain.Unlink(count, t => true, block, p);
                return null;
            }));

        /// <summary>Takes all the transacts out of the chain; they go on in the block.</summary>
        public static Eventive<Unit> Unlink<T>(Block<Transact<T>, Unit> block, LinkChain<T> chain) =>
            new Eventive<Unit>(FuncConvert.FromFunc<Point, Unit>(p =>
            {
                chain.Unlink(int.MaxValue, t => true, block, p);
                return null;
            }));

        /// <summary>Takes out up to count transacts for which the computation holds; they go on in the block.</summary>
        public static Eventive<Unit> UnlinkByPredicateC<T>(int count, FSharpFunc<Transact<T>, Eventive<bool>> predicate, Block<Transact<T>, Unit> block, LinkChain<T> chain) =>
            new Eventive<Unit>(FuncConvert.FromFunc<Point, Unit>(p =>
            {
                chain.Unlink(count, t => predicate.Invoke(t).Invoke.Invoke(p), block, p);
                return null;
            }));

        /// <summary>Takes out all the transacts for which the computation holds; they go on in the block.</summary>
        public static Eventive<Unit> UnlinkByPredicateC<T>(FSharpFunc<Transact<T>, Eventive<bool>> predicate, Block<Transact<T>, Unit> block, LinkChain<T> chain) =>
            UnlinkByPredicateC(int.MaxValue, predicate, block, chain);

        public static Eventive<int> QueueCount<T>(LinkChain<T> chain) => QueueModule.Read(() => chain.QueueCount);

        public static Eventive<TimingStats<int>> QueueCountStats<T>(LinkChain<T> chain) => QueueModule.Read(() => chain.QueueCountStats);

        public static Eventive<double> TotalWaitTime<T>(LinkChain<T> chain) => QueueModule.Read(() => chain.TotalWaitTime);

        public static Eventive<SamplingStats<double>> WaitTime<T>(LinkChain<T> chain) => QueueModule.Read(() => chain.WaitTime);

        public static Eventive<double> AverageResidenceTime<T>(LinkChain<T> chain) =>
            new Eventive<double>(FuncConvert.FromFunc<Point, double>(p => chain.AverageResidenceTime(p.Time)));
    }

    /// <summary>A chain where transacts of one assembly set wait for each other (MATCH).</summary>
    public sealed class MatchChain
    {
        private readonly Dictionary<TransactId, Waiter> waiting = new Dictionary<TransactId, Waiter>();

        internal Unit Match(TransactId id, ProcId pid, ContParams<Unit> c, Point p)
        {
            if (waiting.TryGetValue(id.AssemblySet, out Waiter other) && other.Transact != id)
            {
                waiting.Remove(id.AssemblySet);
                other.Granted = true;
                other.Pid.Wake(p);
                return ProcModule.Resume<Unit>(c, null, p);
            }
            Waiter w = new Waiter(id, pid, id.Priority, p.Time, q => null);
            waiting[id.AssemblySet] = w;
            pid.Suspend(FuncConvert.FromFunc<Point, Unit>(q =>
            {
                if (!w.Granted)
                    waiting.Remove(id.AssemblySet);
                return ProcModule.Resume<Unit>(c, null, q);
            }));
            return null;
        }
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class MatchChainModule
    {
        public static Simulation<MatchChain> Create() => new Simulation<MatchChain>(FuncConvert.FromFunc<Run, MatchChain>(r => new MatchChain()));

        /// <summary>Waits until a transact of the same assembly set comes to the chain.</summary>
        public static Proc<Unit> MatchTransact(TransactId id, MatchChain chain) =>
            ProcModule.Create<Unit>((pid, c, p) => chain.Match(id, pid, c, p));
    }

    /// <summary>A counter of the transacts that pass.</summary>
    public sealed class TransactCounter
    {
        internal TransactCounter(double startTime)
        {
            StartTime = startTime;
        }

        internal double StartTime { get; }

        internal int TotalCount { get; private set; }

        internal int Count { get; private set; }

        internal void Increment() { TotalCount++; Count++; }
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class TransactCounterModule
    {
        public static Eventive<TransactCounter> Create() =>
            new Eventive<TransactCounter>(FuncConvert.FromFunc<Point, TransactCounter>(p => new TransactCounter(p.Time)));

        public static Eventive<Unit> IncCount(TransactCounter counter) =>
            new Eventive<Unit>(FuncConvert.FromFunc<Point, Unit>(p =>
            {
                counter.Increment();
                return null;
            }));

        public static Eventive<int> TotalCount(TransactCounter counter) => QueueModule.Read(() => counter.TotalCount);

        public static Eventive<int> Count(TransactCounter counter) => QueueModule.Read(() => counter.Count);

        /// <summary>The count per unit of modelling time since the start.</summary>
        public static Eventive<double> Rate(TransactCounter counter) =>
            new Eventive<double>(FuncConvert.FromFunc<Point, double>(p => p.Time > counter.StartTime ? counter.Count / (p.Time - counter.StartTime) : 0.0));
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class TransactModule
    {
        /// <summary>Sets the priority of the transact and lets the others of the same time go first.</summary>
        public static Proc<Transact<T>> WithPriority<T>(Transact<T> transact, int priority) =>
            ProcModule.Create<Transact<T>>((pid, c, p) =>
            {
                transact.TransactId.Priority = priority;
                long token = pid.Suspend(FuncConvert.FromFunc<Point, Unit>(q => ProcModule.Resume(c, transact, q)));
                p.Run.EventQueue.Enqueue(p.Time, FuncConvert.FromFunc<Point, Unit>(q => pid.Wake(q, token)), priority);
                return null;
            });

        /// <summary>Waits until count transacts of the assembly set have come to this gathering.</summary>
        public static Proc<Unit> Gather(TransactId id, int count) =>
            ProcModule.Create<Unit>((pid, c, p) =>
            {
                Dictionary<TransactId, List<Waiter>> sets = p.Run.Memo(GatherKey, () => new Dictionary<TransactId, List<Waiter>>());
                if (!sets.TryGetValue(id.AssemblySet, out List<Waiter> list))
                    sets[id.AssemblySet] = list = new List<Waiter>();
                if (list.Count + 1 >= count)
                {
                    sets.Remove(id.AssemblySet);
                    foreach (Waiter other in list)
                    {
                        other.Granted = true;
                        other.Pid.Wake(p);
                    }
                    return ProcModule.Resume<Unit>(c, null, p);
                }
                Waiter w = new Waiter(id, pid, id.Priority, p.Time, q => null);
                list.Add(w);
                pid.Suspend(FuncConvert.FromFunc<Point, Unit>(q =>
                {
                    if (!w.Granted)
                        list.Remove(w);
                    return ProcModule.Resume<Unit>(c, null, q);
                }));
                return null;
            });

        private static readonly object GatherKey = new object();

        private static readonly object AssembleKey = new object();

        /// <summary>
        /// Waits until count transacts of the assembly set have come; the first one goes on and the
        /// others leave the model.
        /// </summary>
        public static Proc<Unit> Assemble(TransactId id, int count) =>
            ProcModule.Create<Unit>((pid, c, p) =>
            {
                Dictionary<TransactId, Tuple<Waiter, int>> sets = p.Run.Memo(AssembleKey, () => new Dictionary<TransactId, Tuple<Waiter, int>>());
                if (count <= 1)
                    return ProcModule.Resume<Unit>(c, null, p);
                if (!sets.TryGetValue(id.AssemblySet, out Tuple<Waiter, int> entry))
                {
                    Waiter w = new Waiter(id, pid, id.Priority, p.Time, q => null);
                    sets[id.AssemblySet] = Tuple.Create(w, 1);
                    pid.Suspend(FuncConvert.FromFunc<Point, Unit>(q =>
                    {
                        if (!w.Granted)
                            sets.Remove(id.AssemblySet);
                        return ProcModule.Resume<Unit>(c, null, q);
                    }));
                    return null;
                }
                if (entry.Item2 + 1 >= count)
                {
                    sets.Remove(id.AssemblySet);
                    entry.Item1.Granted = true;
                    entry.Item1.Pid.Wake(p);
                }
                else
                {
                    sets[id.AssemblySet] = Tuple.Create(entry.Item1, entry.Item2 + 1);
                }
                return null;
            });

        /// <summary>The transact with its value mapped.</summary>
        public static Transact<B> MapDelegate<A, B>(Func<A, B> f, Transact<A> transact) => new Transact<B>(transact.TransactId, f(transact.Value));

        /// <summary>
        /// Runs the process of the transact within the timeout: when the time runs out first, the
        /// process is cancelled and the result is None; a cancellation of the caller reaches the
        /// process too, and the transact is carried by the process while it runs.
        /// </summary>
        public static Proc<FSharpOption<T>> TimeoutPropagatingCancel<T>(TransactId id, double timeout, Proc<T> m) =>
            ProcModule.Create<FSharpOption<T>>((pid, c, p) =>
            {
                ProcId child = new ProcId(pid);
                id.Process = child;
                bool done = false;
                Func<bool> finish = () =>
                {
                    if (done)
                        return false;
                    done = true;
                    child.Detach();
                    if (id.Process == child)
                        id.Process = pid;
                    return true;
                };
                ContParamsAux aux = new ContParamsAux(child,
                    FuncConvert.FromFunc<Unit, Point, Unit>((unit, q) => finish() ? ProcModule.Resume(c, FSharpOption<T>.None, q) : null),
                    FuncConvert.FromFunc<Exception, Point, Unit>((e, q) => finish() ? FSharpFunc<Exception, Point>.InvokeFast(c.Aux.ECont, e, q) : null));
                p.Run.EventQueue.Enqueue(p.Time + timeout, FuncConvert.FromFunc<Point, Unit>(q =>
                {
                    if (!done)
                        child.Cancel(q);
                    return null;
                }));
                return ProcModule.Invoke(m, child, new ContParams<T>(FuncConvert.FromFunc<T, Point, Unit>((value, q) =>
                    finish() ? ProcModule.Resume(c, FSharpOption<T>.Some(value), q) : null), aux), p);
            });
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class GeneratorBlockModule
    {
        private static GeneratorBlock<Transact<T>> Generator<T>(Func<Block<Transact<T>, Unit>, ProcId, ContParams<Unit>, Point, Unit> run) =>
            new GeneratorBlock<Transact<T>>(BlockModule.Create<Block<Transact<T>, Unit>, Unit>(run));

        /// <summary>Makes a transact of the given priority of each arrival of the stream and starts it in the block.</summary>
        public static GeneratorBlock<Transact<T>> ByStream<T>(int priority, Stream<Arrival<T>> stream) =>
            Generator<T>((block, pid, c, p) =>
            {
                Func<Stream<Arrival<T>>, Point, Unit> next = null;
                next = (s, q) => ProcModule.Invoke(s.Invoke, pid, ProcModule.Continue<Unit, Tuple<Arrival<T>, Stream<Arrival<T>>>>(c, (x, r) =>
                {
                    Start(new Transact<T>(new TransactId(priority), x.Item1.Value), block, r);
                    return next(x.Item2, r);
                }), q);
                return next(stream, p);
            });

        /// <summary>Makes a transact of the given priority of each arrival of the signal and starts it in the block.</summary>
        public static GeneratorBlock<Transact<T>> BySignal<T>(int priority, Signal<Arrival<T>> signal) =>
            Generator<T>((block, pid, c, p) =>
            {
                IDisposable subscription = signal.Subscribe((arrival, q) =>
                    Start(new Transact<T>(new TransactId(priority), arrival.Value), block, q), p);
                pid.Suspend(FuncConvert.FromFunc<Point, Unit>(q =>
                {
                    subscription.Dispose();
                    return ProcModule.Resume<Unit>(c, null, q);
                }));
                return null;
            });

        /// <summary>Starts the transact in the block within a process of its own, which the transact carries from then on.</summary>
        private static Unit Start<T>(Transact<T> transact, Block<Transact<T>, Unit> block, Point p)
        {
            ProcId process = new ProcId();
            transact.TransactId.Process = process;
            return ProcModule.Start(BlockModule.Run(transact, block), process, p);
        }

        /// <summary>The process that runs the generator, its transacts going to the block.</summary>
        public static Proc<Unit> Run<T>(Block<T, Unit> block, GeneratorBlock<T> generator) => BlockModule.Run(block, generator.Invoke);

        public static GeneratorBlock<Transact<FSharpMap<string, object>>> ByStream0(Stream<Arrival<FSharpMap<string, object>>> stream) => ByStream(0, stream);

        public static GeneratorBlock<Transact<FSharpMap<string, object>>> BySignal0(Signal<Arrival<FSharpMap<string, object>>> signal) => BySignal(0, signal);
    }

    /// <summary>Blocks that work on transacts of attribute maps.</summary>
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class Blocks
    {
        /// <summary>The block that runs the first block within the time; when the time runs out first, the transact goes on through the second.</summary>
        public static Block<Transact<T>, Transact<T>> Timeout<T>(double delay, Block<Transact<T>, Transact<T>> block, Block<Transact<T>, Transact<T>> onTimeout) =>
            BlockModule.Create<Transact<T>, Transact<T>>((t, pid, c, p) =>
                ProcModule.Invoke(TransactModule.TimeoutPropagatingCancel(t.TransactId, delay, BlockModule.Run(t, block)), pid,
                    ProcModule.Continue<Transact<T>, FSharpOption<Transact<T>>>(c, (result, q) =>
                        FSharpOption<Transact<T>>.get_IsSome(result)
                            ? FSharpFunc<Transact<T>, Point>.InvokeFast(c.Cont, result.Value, q)
                            : onTimeout.Invoke.Invoke(Tuple.Create(t, pid, c, q))), p));

        /// <summary>The block that passes the value on to the target block for good; it never goes on itself.</summary>
        public static Block<A, B> Transfer<A, B>(Block<A, Unit> target) =>
            BlockModule.Create<A, B>((a, pid, c, p) => target.Invoke.Invoke(Tuple.Create(a, pid, ProcModule.Continue<B, Unit>(c, (unit, q) => null), p)));

        /// <summary>Makes count copies of the transact in its assembly set; each copy starts in the block, the original goes on.</summary>
        public static Block<Transact<T>, Transact<T>> SplitByCount<T>(int count, Block<Transact<T>, Unit> block) =>
            BlockModule.Create<Transact<T>, Transact<T>>((t, pid, c, p) =>
            {
                for (int i = 0; i < count; i++)
                    ProcModule.Start(BlockModule.Run(new Transact<T>(new TransactId(t.TransactId.Priority, t.TransactId.AssemblySet), t.Value), block), new ProcId(), p);
                return FSharpFunc<Transact<T>, Point>.InvokeFast(c.Cont, t, p);
            });
    }
}
