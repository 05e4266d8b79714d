// Stands in for the outside simulation library Simulation.Qualeto: only the members that the
// project's code calls, written from those callers.
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Simulation.Qualeto
{
    /// <summary>A signal: values that come at points in modelling time to whoever has subscribed.</summary>
    public sealed class Signal<T>
    {
        private readonly Func<Action<T, Point>, Point, IDisposable> subscribe;

        internal Signal(Func<Action<T, Point>, Point, IDisposable> subscribe)
        {
            this.subscribe = subscribe;
        }

        /// <summary>Subscribes the handler at the point; disposing the result cancels the subscription.</summary>
        internal IDisposable Subscribe(Action<T, Point> handler, Point p) => subscribe(handler, p);

        /// <summary>Subscribes the handler; disposing the result cancels the subscription.</summary>
        public Eventive<IDisposable> Subscribe(FSharpFunc<T, Eventive<Unit>> handler) =>
            new Eventive<IDisposable>(Fn.F<Point, IDisposable>(p => subscribe((value, q) => handler.Invoke(value).Invoke.Invoke(q), p)));
    }

    /// <summary>The source that triggers a signal.</summary>
    internal sealed class SignalSource<T>
    {
        private readonly List<Action<T, Point>> handlers = new List<Action<T, Point>>();

        internal SignalSource()
        {
            Publish = new Signal<T>((handler, p) =>
            {
                handlers.Add(handler);
                return new Disposable(() => handlers.Remove(handler));
            });
        }

        internal Signal<T> Publish { get; }

        internal void Trigger(T value, Point p)
        {
            foreach (Action<T, Point> handler in handlers.ToArray())
                handler(value, p);
        }
    }

    /// <summary>A value that arrives at some time, with the delay since the arrival before it.</summary>
    [Serializable]
    public sealed class Arrival<T>
    {
        public Arrival(T value, double time, FSharpOption<double> delay)
        {
            Value = value;
            Time = time;
            Delay = delay;
        }

        public T Value { get; }

        public double Time { get; }

        public FSharpOption<double> Delay { get; }
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class SignalModule
    {
        public static Signal<T> Empty<T>() => new Signal<T>((handler, p) => Disposable.Empty);

        public static Signal<T> Merge<T>(Signal<T> first, Signal<T> second) =>
            new Signal<T>((handler, p) =>
            {
                IDisposable a = first.Subscribe(handler, p);
                IDisposable b = second.Subscribe(handler, p);
                return new Disposable(() =>
                {
                    a.Dispose();
                    b.Dispose();
                });
            });

        internal static Signal<B> Map<A, B>(FSharpFunc<A, B> f, Signal<A> signal) =>
            new Signal<B>((handler, p) => signal.Subscribe((a, q) => handler(f.Invoke(a), q), p));

        /// <summary>Maps each value by a computation run at the time the value comes.</summary>
        public static Signal<B> MapC<A, B>(FSharpFunc<A, Eventive<B>> f, Signal<A> signal) =>
            new Signal<B>((handler, p) => signal.Subscribe((a, q) => handler(f.Invoke(a).Invoke.Invoke(q), q), p));
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class SignalExtraModule
    {
        /// <summary>
        /// A signal of empty attribute maps that come after exponentially distributed delays, with
        /// the mean read at each arrival. It starts once the first subscriber comes.
        /// </summary>
        public static Signal<Arrival<FSharpMap<string, object>>> RandomExponentialMapC(Eventive<double> mean)
        {
            SignalSource<Arrival<FSharpMap<string, object>>> source = new SignalSource<Arrival<FSharpMap<string, object>>>();
            HashSet<Run> started = new HashSet<Run>();
            return new Signal<Arrival<FSharpMap<string, object>>>((handler, p) =>
            {
                IDisposable subscription = source.Publish.Subscribe(handler, p);
                if (started.Add(p.Run))
                {
                    double last = p.Time;
                    FSharpFunc<Point, Unit> next = null;
                    next = Fn.F<Point, Unit>(q =>
                    {
                        source.Trigger(new Arrival<FSharpMap<string, object>>(MapModule.Empty<string, object>(), q.Time, FSharpOption<double>.Some(q.Time - last)), q);
                        last = q.Time;
                        q.Run.EventQueue.Enqueue(q.Time + q.Run.Generator.Exponential(mean.Invoke.Invoke(q)), next);
                        return null;
                    });
                    p.Run.EventQueue.Enqueue(p.Time + p.Run.Generator.Exponential(mean.Invoke.Invoke(p)), next);
                }
                return subscription;
            });
        }
    }

    /// <summary>A stream of values in modelling time: a process that gives the first value and the rest.</summary>
    [Serializable]
    public sealed class Stream<T>
    {
        public Stream(Proc<Tuple<T, Stream<T>>> invoke)
        {
            Invoke = invoke;
        }

        public Proc<Tuple<T, Stream<T>>> Invoke { get; }
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class StreamModule
    {
        /// <summary>A stream that never gives a value.</summary>
        public static Stream<T> Empty<T>() =>
            new Stream<T>(ProcModule.Create<Tuple<T, Stream<T>>>((pid, c, p) =>
            {
                pid.Suspend(Fn.F<Point, Unit>(q => ProcModule.Resume<Tuple<T, Stream<T>>>(c, null, q)));
                return null;
            }));

        /// <summary>The first count values of the stream.</summary>
        public static Stream<T> Take<T>(int count, Stream<T> stream) =>
            count <= 0 ? Empty<T>() :
            new Stream<T>(ProcModule.Create<Tuple<T, Stream<T>>>((pid, c, p) =>
                ProcModule.Invoke(stream.Invoke, pid, ProcModule.Continue<Tuple<T, Stream<T>>, Tuple<T, Stream<T>>>(c, (x, q) =>
                    Fn.Invoke2(c.Cont, Tuple.Create(x.Item1, Take(count - 1, x.Item2)), q)), p)));
    }

    /// <summary>The builder of stream workflows.</summary>
    [Serializable]
    public sealed class StreamBuilder
    {
        public Stream<T> Bind<A, T>(Proc<A> m, FSharpFunc<A, Stream<T>> k) =>
            new Stream<T>(ProcWorkflow.proc.Bind(m, Fn.F<A, Proc<Tuple<T, Stream<T>>>>(a => k.Invoke(a).Invoke)));

        public Stream<T> Delay<T>(FSharpFunc<Unit, Stream<T>> f) =>
            new Stream<T>(ProcWorkflow.proc.Delay(Fn.F<Unit, Proc<Tuple<T, Stream<T>>>>(unit => f.Invoke(null).Invoke)));
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class StreamWorkflow
    {
        public static StreamBuilder stream { get; } = new StreamBuilder();
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class StreamExtraModule
    {
        /// <summary>A stream of empty attribute maps that arrive after the delays drawn in turn.</summary>
        internal static Stream<Arrival<FSharpMap<string, object>>> RandomMap(Func<Generator, double> delay) => Arrivals(delay, double.NaN);

        private static Stream<Arrival<FSharpMap<string, object>>> Arrivals(Func<Generator, double> delay, double last) =>
            new Stream<Arrival<FSharpMap<string, object>>>(ProcModule.Create<Tuple<Arrival<FSharpMap<string, object>>, Stream<Arrival<FSharpMap<string, object>>>>>((pid, c, p) =>
            {
                double dt = Math.Max(0.0, delay(p.Run.Generator));
                return ProcModule.Invoke(ProcModule.Hold(dt), pid, ProcModule.Continue<Tuple<Arrival<FSharpMap<string, object>>, Stream<Arrival<FSharpMap<string, object>>>>, Unit>(c, (unit, q) =>
                {
                    Arrival<FSharpMap<string, object>> arrival = new Arrival<FSharpMap<string, object>>(MapModule.Empty<string, object>(), q.Time,
                        double.IsNaN(last) ? FSharpOption<double>.None : FSharpOption<double>.Some(q.Time - last));
                    return Fn.Invoke2(c.Cont, Tuple.Create(arrival, Arrivals(delay, q.Time)), q);
                }), p);
            }));

        public static Stream<Arrival<FSharpMap<string, object>>> RandomUniformMap(double min, double max) => RandomMap(g => g.Uniform(min, max));

        public static Stream<Arrival<FSharpMap<string, object>>> RandomUniformIntMap(int min, int max) => RandomMap(g => g.UniformInt(min, max));

        public static Stream<Arrival<FSharpMap<string, object>>> RandomTriangularMap(double min, double median, double max) => RandomMap(g => g.Triangular(min, median, max));

        public static Stream<Arrival<FSharpMap<string, object>>> RandomNormalMap(double mean, double deviation) => RandomMap(g => g.Normal(mean, deviation));

        public static Stream<Arrival<FSharpMap<string, object>>> RandomExponentialMap(double mean) => RandomMap(g => g.Exponential(mean));

        public static Stream<Arrival<FSharpMap<string, object>>> RandomErlangMap(double scale, int shape) => RandomMap(g => g.Erlang(scale, shape));

        public static Stream<Arrival<FSharpMap<string, object>>> RandomPoissonMap(double mean) => RandomMap(g => g.Poisson(mean));

        public static Stream<Arrival<FSharpMap<string, object>>> RandomBinomialMap(double probability, int trials) => RandomMap(g => g.Binomial(probability, trials));
    }

    /// <summary>A mutable reference within a run that signals each change.</summary>
    public sealed class Ref<T>
    {
        private readonly SignalSource<T> changed = new SignalSource<T>();

        internal Ref(T initial)
        {
            InitialValue = initial;
            Value = initial;
        }

        internal T InitialValue { get; }

        internal T Value { get; private set; }

        internal Signal<T> Changed => changed.Publish;

        internal void Write(T value, Point p)
        {
            Value = value;
            changed.Trigger(value, p);
        }
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class RefModule
    {
        public static Simulation<Ref<T>> Create<T>(T initial) => new Simulation<Ref<T>>(Fn.F<Run, Ref<T>>(r => new Ref<T>(initial)));

        public static Eventive<T> Read<T>(Ref<T> r) => new Eventive<T>(Fn.F<Point, T>(p => r.Value));

        public static Eventive<Unit> Write<T>(T value, Ref<T> r) =>
            new Eventive<Unit>(Fn.F<Point, Unit>(p =>
            {
                r.Write(value, p);
                return null;
            }));

        /// <summary>The value the reference was created with.</summary>
        public static T InitialValue<T>(Ref<T> r) => r.InitialValue;
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class RefExtraModule
    {
        /// <summary>A signal of empty attribute maps that comes whenever the reference changes.</summary>
        public static Signal<Arrival<FSharpMap<string, object>>> ChangedMap<T>(Ref<T> r)
        {
            double last = double.NaN;
            return SignalModule.Map(Fn.F<Tuple<T, double>, Arrival<FSharpMap<string, object>>>(x =>
            {
                Arrival<FSharpMap<string, object>> arrival = new Arrival<FSharpMap<string, object>>(MapModule.Empty<string, object>(), x.Item2,
                    double.IsNaN(last) ? FSharpOption<double>.None : FSharpOption<double>.Some(x.Item2 - last));
                last = x.Item2;
                return arrival;
            }), new Signal<Tuple<T, double>>((handler, p) => r.Changed.Subscribe((value, q) => handler(Tuple.Create(value, q.Time), q), p)));
        }
    }

    public static partial class RefExtraModule
    {
        /// <summary>The signal of the changes of the reference, once it is made.</summary>
        public static Signal<Arrival<FSharpMap<string, object>>> ChangedMapLazy<T>(Lazy<Ref<T>> r) =>
            new Signal<Arrival<FSharpMap<string, object>>>((handler, p) => ChangedMap(r.Value).Subscribe(handler, p));
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class VarModule
    {
        /// <summary>
        /// Records the value of the computation at each integration time point from now on and
        /// gives the dynamics that reads the recorded values.
        /// </summary>
        public static Eventive<Dynamics<T>> Tabulate<T>(Eventive<T> m) =>
            new Eventive<Dynamics<T>>(Fn.F<Point, Dynamics<T>>(p =>
            {
                Dictionary<int, T> values = new Dictionary<int, T>();
                int first = p.Phase == 0 ? p.Iteration : p.Iteration + 1;
                EventiveModule.EnqueueWithNextPhasedIntegTimesByPriority(int.MaxValue, new Eventive<Unit>(Fn.F<Point, Unit>(q =>
                {
                    if (q.Phase == 0)
                        values[q.Iteration] = m.Invoke.Invoke(q);
                    return null;
                }))).Invoke.Invoke(p);
                return new Dynamics<T>(Fn.F<Point, T>(q =>
                {
                    int n = Specs.GridIteration(q);
                    if (values.TryGetValue(n, out T value))
                        return value;
                    value = m.Invoke.Invoke(q);
                    if (n >= first && q.Phase == 0)
                        values[n] = value;
                    return value;
                }));
            }));
    }

    /// <summary>A table of points (x, y) in ascending x, read by interpolation or stepwise.</summary>
    [Serializable]
    public sealed class Table
    {
        private readonly double[] xs;
        private readonly double[] ys;

        internal Table(double[] xs, double[] ys)
        {
            if (xs.Length != ys.Length)
                throw new ArgumentException("The tables of x and y differ in length.");
            this.xs = xs;
            this.ys = ys;
        }

        /// <summary>The value at x by linear interpolation; outside the table the end value.</summary>
        public double Lookup(double x)
        {
            int n = xs.Length;
            if (n == 0)
                return double.NaN;
            if (x <= xs[0])
                return ys[0];
            if (x >= xs[n - 1])
                return ys[n - 1];
            int i = Array.BinarySearch(xs, x);
            if (i >= 0)
                return ys[i];
            i = ~i;
            return ys[i - 1] + (ys[i] - ys[i - 1]) * (x - xs[i - 1]) / (xs[i] - xs[i - 1]);
        }

        /// <summary>The value of the last point whose x is not after the argument; before the table the first value.</summary>
        public double LookupStepwise(double x)
        {
            int n = xs.Length;
            if (n == 0)
                return double.NaN;
            if (x < xs[0])
                return ys[0];
            int i = Array.BinarySearch(xs, x);
            if (i < 0)
                i = ~i - 1;
            return ys[Math.Min(i, n - 1)];
        }
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class TableModule
    {
        /// <summary>The name under which model text reaches this module.</summary>
        public const string JsName = "Simulation.Qualeto.TableModule";

        public static Table FromXY(double[] xs, double[] ys) => new Table(xs, ys);
    }
}
