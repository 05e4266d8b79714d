// Stands in for the outside simulation library Simulation.Qualeto: only the members that the
// project's code calls, written from those callers.
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace Simulation.Qualeto
{
    /// <summary>The identity of a process: its cancellation and its suspension.</summary>
    public sealed class ProcId
    {
        private long waitToken;
        private FSharpFunc<Point, Unit> onResume;
        private readonly List<ProcId> children = new List<ProcId>();
        private readonly ProcId parent;

        internal ProcId(ProcId parent = null)
        {
            this.parent = parent;
            parent?.children.Add(this);
        }

        /// <summary>Ends the link to the parent, whose cancellation no longer reaches this process.</summary>
        internal void Detach() => parent?.children.Remove(this);

        /// <summary>Whether the process was asked to cancel and has not yet handled it.</summary>
        public bool CancellationActivated { get; private set; }

        /// <summary>Whether the process has been cancelled.</summary>
        internal bool IsCancelled { get; private set; }

        /// <summary>The time the hold of the process ends, while it holds.</summary>
        internal double? HoldUntil { get; private set; }

        private ContParams<Unit> holdCont;

        /// <summary>Clears the request, since the process is about to run its cancel continuation.</summary>
        public void DeactivateCancellation()
        {
            CancellationActivated = false;
        }

        /// <summary>Asks the process to cancel; a waiting process is woken at once to see it.</summary>
        internal void Cancel(Point p)
        {
            if (IsCancelled)
                return;
            IsCancelled = true;
            CancellationActivated = true;
            foreach (ProcId child in children.ToArray())
                child.Cancel(p);
            Wake(p);
        }

        /// <summary>Marks the process as waiting; the action runs when it is woken, unless it was woken before.</summary>
        internal long Suspend(FSharpFunc<Point, Unit> resume)
        {
            onResume = resume;
            return ++waitToken;
        }

        internal long BeginHold(double until, ContParams<Unit> c)
        {
            HoldUntil = until;
            holdCont = c;
            return Suspend(FuncConvert.FromFunc<Point, Unit>(q =>
            {
                HoldUntil = null;
                holdCont = null;
                return ProcModule.Resume<Unit>(c, null, q);
            }));
        }

        /// <summary>Stops the hold without going on; gives the continuation of the hold to go on with later.</summary>
        internal ContParams<Unit> SuspendHold()
        {
            ContParams<Unit> c = holdCont;
            HoldUntil = null;
            holdCont = null;
            Suspend(null);
            return c;
        }

        internal bool IsWaiting(long token) => onResume != null && waitToken == token;

        /// <summary>Wakes the process if it still waits for the given suspension.</summary>
        internal Unit Wake(Point p, long token)
        {
            return IsWaiting(token) ? Wake(p) : null;
        }

        internal Unit Wake(Point p)
        {
            FSharpFunc<Point, Unit> resume = onResume;
            onResume = null;
            return resume == null ? null : resume.Invoke(p);
        }
    }

    /// <summary>The auxiliary parts of a continuation: the process, and where cancellation and errors go.</summary>
    public sealed class ContParamsAux
    {
        internal ContParamsAux(ProcId id, FSharpFunc<Unit, FSharpFunc<Point, Unit>> ccont, FSharpFunc<Exception, FSharpFunc<Point, Unit>> econt)
        {
            Id = id;
            CCont = ccont;
            ECont = econt;
        }

        public ProcId Id { get; }

        public FSharpFunc<Unit, FSharpFunc<Point, Unit>> CCont { get; }

        public FSharpFunc<Exception, FSharpFunc<Point, Unit>> ECont { get; }
    }

    /// <summary>The continuation of a process, with its auxiliary parts.</summary>
    public sealed class ContParams<T>
    {
        public ContParams(FSharpFunc<T, FSharpFunc<Point, Unit>> cont, ContParamsAux aux)
        {
            Cont = cont;
            Aux = aux;
        }

        public FSharpFunc<T, FSharpFunc<Point, Unit>> Cont { get; }

        public ContParamsAux Aux { get; }
    }

    /// <summary>A discontinuous process: it may hold, wait and be cancelled.</summary>
    [Serializable]
    public sealed class Proc<T>
    {
        public Proc(FSharpFunc<Tuple<ProcId, ContParams<T>, Point>, Unit> invoke)
        {
            Invoke = invoke;
        }

        public FSharpFunc<Tuple<ProcId, ContParams<T>, Point>, Unit> Invoke { get; }

        public static Proc<T> From(Eventive<T> m) => ProcModule.Create<T>((pid, c, p) =>
        {
            T value;
            try
            {
                value = m.Invoke.Invoke(p);
            }
            catch (Exception e)
            {
                return Fn.Invoke2(c.Aux.ECont, e, p);
            }
            return Fn.Invoke2(c.Cont, value, p);
        });

    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class ProcModule
    {
        internal static Proc<T> Create<T>(Func<ProcId, ContParams<T>, Point, Unit> body) =>
            new Proc<T>(Fn.F<Tuple<ProcId, ContParams<T>, Point>, Unit>(args =>
            {
                ContParams<T> c = args.Item2;
                if (c.Aux.Id.CancellationActivated)
                {
                    c.Aux.Id.DeactivateCancellation();
                    return Fn.Invoke2(c.Aux.CCont, null, args.Item3);
                }
                return body(args.Item1, c, args.Item3);
            }));

        /// <summary>Goes on with the value, or with cancellation when the process was cancelled meanwhile.</summary>
        internal static Unit Resume<T>(ContParams<T> c, T value, Point p)
        {
            if (c.Aux.Id.CancellationActivated)
            {
                c.Aux.Id.DeactivateCancellation();
                return Fn.Invoke2(c.Aux.CCont, null, p);
            }
            return Fn.Invoke2(c.Cont, value, p);
        }

        internal static Unit Invoke<T>(Proc<T> m, ProcId pid, ContParams<T> c, Point p) =>
            m.Invoke.Invoke(Tuple.Create(pid, c, p));

        internal static ContParams<T> Continue<A, T>(ContParams<A> c, Func<T, Point, Unit> cont) =>
            new ContParams<T>(FuncConvert.FromFunc<T, Point, Unit>(cont), c.Aux);

        internal static Proc<T> Return<T>(T value) => Create<T>((pid, c, p) => Fn.Invoke2(c.Cont, value, p));

        /// <summary>Holds the process for the given time span.</summary>
        public static Proc<Unit> Hold(double dt) => Create<Unit>((pid, c, p) =>
        {
            if (dt < 0)
                return Fn.Invoke2(c.Aux.ECont, new ArgumentException("The hold time cannot be negative."), p);
            long token = pid.BeginHold(p.Time + dt, c);
            p.Run.EventQueue.Enqueue(p.Time + dt, Fn.F<Point, Unit>(q => pid.Wake(q, token)));
            return null;
        });

        /// <summary>Waits for the next value of the signal.</summary>
        public static Proc<T> Await<T>(Signal<T> signal) => Create<T>((pid, c, p) =>
        {
            IDisposable subscription = null;
            long token = 0;
            token = pid.Suspend(Fn.F<Point, Unit>(q =>
            {
                subscription?.Dispose();
                return Resume<T>(c, default(T), q);
            }));
            subscription = signal.Subscribe((value, q) =>
            {
                if (!pid.IsWaiting(token))
                    return;
                pid.Suspend(null);
                subscription.Dispose();
                Resume(c, value, q);
            }, p);
            return null;
        });

        /// <summary>Runs the processes one after another and gives their results.</summary>
        public static Proc<T[]> OfArray<T>(Proc<T>[] ms) => Create<T[]>((pid, c, p) =>
        {
            T[] results = new T[ms.Length];
            Func<int, Point, Unit> step = null;
            step = (i, q) =>
            {
                if (i == ms.Length)
                    return Fn.Invoke2(c.Cont, results, q);
                return Invoke(ms[i], pid, Continue<T[], T>(c, (value, r) =>
                {
                    results[i] = value;
                    return step(i + 1, r);
                }), q);
            };
            return step(0, p);
        });

        /// <summary>Goes on with the given process and never comes back to the caller's continuation.</summary>
        public static Proc<T> Transfer<T>(Proc<Unit> m) => Create<T>((pid, c, p) =>
            Invoke(m, pid, Continue<T, Unit>(c, (unit, q) => null), p));

        /// <summary>Starts the process with a new identity at the current time.</summary>
        public static Eventive<Unit> Run(Proc<Unit> m) =>
            new Eventive<Unit>(Fn.F<Point, Unit>(p => Start(m, new ProcId(), p)));

        internal static Unit Start<T>(Proc<T> m, ProcId pid, Point p)
        {
            ContParamsAux aux = new ContParamsAux(pid,
                FuncConvert.FromFunc<Unit, Point, Unit>((unit, q) => null),
                FuncConvert.FromFunc<Exception, Point, Unit>((e, q) => throw new InvalidOperationException("The process failed: " + e.Message, e)));
            return Invoke(m, pid, new ContParams<T>(FuncConvert.FromFunc<T, Point, Unit>((value, q) => null), aux), p);
        }

    }

    /// <summary>The builder of process workflows.</summary>
    [Serializable]
    public sealed class ProcBuilder
    {
        public Proc<T> Return<T>(T value) => ProcModule.Return(value);

        internal Proc<B> Bind<A, B>(Proc<A> m, FSharpFunc<A, Proc<B>> k) => ProcModule.Create<B>((pid, c, p) =>
            ProcModule.Invoke(m, pid, ProcModule.Continue<B, A>(c, (a, q) =>
            {
                Proc<B> next;
                try
                {
                    next = k.Invoke(a);
                }
                catch (Exception e)
                {
                    return Fn.Invoke2(c.Aux.ECont, e, q);
                }
                return ProcModule.Invoke(next, pid, c, q);
            }), p));

        public Proc<T> Combine<T>(Proc<Unit> m1, Proc<T> m2) => Bind(m1, Fn.F<Unit, Proc<T>>(unit => m2));

        internal Proc<T> Delay<T>(FSharpFunc<Unit, Proc<T>> f) => ProcModule.Create<T>((pid, c, p) =>
        {
            Proc<T> m;
            try
            {
                m = f.Invoke(null);
            }
            catch (Exception e)
            {
                return Fn.Invoke2(c.Aux.ECont, e, p);
            }
            return ProcModule.Invoke(m, pid, c, p);
        });

        /// <summary>Runs the body for each item in turn.</summary>
        public Proc<Unit> For<T>(IEnumerable<T> items, FSharpFunc<T, Proc<Unit>> body) => ProcModule.Create<Unit>((pid, c, p) =>
        {
            IEnumerator<T> e = items.GetEnumerator();
            Func<Point, Unit> step = null;
            step = q =>
            {
                if (!e.MoveNext())
                    return Fn.Invoke2(c.Cont, null, q);
                return ProcModule.Invoke(body.Invoke(e.Current), pid, ProcModule.Continue<Unit, Unit>(c, (unit, r) => ProcModule.Resume<Unit>(new ContParams<Unit>(FuncConvert.FromFunc<Unit, Point, Unit>((u, s) => step(s)), c.Aux), null, r)), q);
            };
            return step(p);
        });
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class ProcWorkflow
    {
        public static ProcBuilder proc { get; } = new ProcBuilder();
    }
}
