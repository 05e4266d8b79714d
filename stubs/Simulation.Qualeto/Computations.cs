// Stands in for the outside simulation library Simulation.Qualeto: only the members that the
// project's code calls, written from those callers.
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Simulation.Qualeto
{
    /// <summary>A value that depends on the run only.</summary>
    [Serializable]
    public sealed class Parameter<T>
    {
        public Parameter(FSharpFunc<Run, T> invoke)
        {
            Invoke = invoke;
        }

        public FSharpFunc<Run, T> Invoke { get; }
    }

    /// <summary>A computation within the run, made once the run starts.</summary>
    [Serializable]
    public readonly struct Simulation<T>
    {
        public Simulation(FSharpFunc<Run, T> invoke)
        {
            Invoke = invoke;
        }

        public FSharpFunc<Run, T> Invoke { get; }

        public static Simulation<T> From(Parameter<T> x) => new Simulation<T>(x.Invoke);
    }

    /// <summary>A value that changes in modelling time, synchronized with the integration.</summary>
    [Serializable]
    public sealed class Dynamics<T>
    {
        public Dynamics(FSharpFunc<Point, T> invoke)
        {
            Invoke = invoke;
        }

        public FSharpFunc<Point, T> Invoke { get; }

    }

    /// <summary>A computation at a point in modelling time, synchronized with the event queue.</summary>
    [Serializable]
    public sealed class Eventive<T>
    {
        public Eventive(FSharpFunc<Point, T> invoke)
        {
            Invoke = invoke;
        }

        public FSharpFunc<Point, T> Invoke { get; }

    }

    /// <summary>A delegate to run at a point in modelling time.</summary>
    public delegate void EventiveDelegate(Point point);

    internal static class Fn
    {
        internal static FSharpFunc<A, B> F<A, B>(Func<A, B> f) => FuncConvert.FromFunc(f);

        internal static C Invoke2<A, B, C>(FSharpFunc<A, FSharpFunc<B, C>> f, A a, B b) => FSharpFunc<A, B>.InvokeFast(f, a, b);
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class ParameterModule
    {
        public static Parameter<B> Map<A, B>(FSharpFunc<A, B> f, Parameter<A> m) =>
            new Parameter<B>(Fn.F<Run, B>(r => f.Invoke(m.Invoke.Invoke(r))));

        public static Parameter<C> Lift2<A, B, C>(FSharpFunc<A, FSharpFunc<B, C>> f, Parameter<A> ma, Parameter<B> mb) =>
            new Parameter<C>(Fn.F<Run, C>(r => Fn.Invoke2(f, ma.Invoke.Invoke(r), mb.Invoke.Invoke(r))));

        public static Parameter<B> Ap<A, B>(Parameter<FSharpFunc<A, B>> mf, Parameter<A> m) =>
            new Parameter<B>(Fn.F<Run, B>(r => mf.Invoke.Invoke(r).Invoke(m.Invoke.Invoke(r))));

        /// <summary>Computes the parameter once a run.</summary>
        public static Parameter<T> Memo<T>(Parameter<T> m)
        {
            object key = new object();
            return new Parameter<T>(Fn.F<Run, T>(r => r.Memo(key, () => m.Invoke.Invoke(r))));
        }

        public static Parameter<T[]> OfArray<T>(Parameter<T>[] ms) =>
            new Parameter<T[]>(Fn.F<Run, T[]>(r => Array.ConvertAll(ms, m => m.Invoke.Invoke(r))));

        public static Parameter<int> RunIndex { get; } = new Parameter<int>(Fn.F<Run, int>(r => r.Index));

        public static Parameter<int> RunCount { get; } = new Parameter<int>(Fn.F<Run, int>(r => r.Count));

        public static Parameter<Specs> RunSpecs { get; } = new Parameter<Specs>(Fn.F<Run, Specs>(r => r.Specs));

        public static Parameter<Run> RunParameter { get; } = new Parameter<Run>(Fn.F<Run, Run>(r => r));

        public static Parameter<double> StartTime { get; } = new Parameter<double>(Fn.F<Run, double>(r => r.Specs.StartTime));

        public static Parameter<double> StopTime { get; } = new Parameter<double>(Fn.F<Run, double>(r => r.Specs.StopTime));

        public static Parameter<double> DT { get; } = new Parameter<double>(Fn.F<Run, double>(r => r.Specs.DT));

        public static Parameter<double> RandomUniform(double min, double max) =>
            new Parameter<double>(Fn.F<Run, double>(r => r.Generator.Uniform(min, max)));

        public static Parameter<int> RandomUniformInt(int min, int max) =>
            new Parameter<int>(Fn.F<Run, int>(r => r.Generator.UniformInt(min, max)));

        public static Parameter<double> RandomTriangular(double min, double median, double max) =>
            new Parameter<double>(Fn.F<Run, double>(r => r.Generator.Triangular(min, median, max)));

        public static Parameter<double> RandomNormal(double mean, double deviation) =>
            new Parameter<double>(Fn.F<Run, double>(r => r.Generator.Normal(mean, deviation)));

        public static Parameter<double> RandomExponential(double mean) =>
            new Parameter<double>(Fn.F<Run, double>(r => r.Generator.Exponential(mean)));

        public static Parameter<double> RandomErlang(double scale, int shape) =>
            new Parameter<double>(Fn.F<Run, double>(r => r.Generator.Erlang(scale, shape)));

        public static Parameter<int> RandomPoisson(double mean) =>
            new Parameter<int>(Fn.F<Run, int>(r => r.Generator.Poisson(mean)));

        public static Parameter<int> RandomBinomial(double probability, int trials) =>
            new Parameter<int>(Fn.F<Run, int>(r => r.Generator.Binomial(probability, trials)));
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class SimulationModule
    {
        public static Simulation<B> Map<A, B>(FSharpFunc<A, B> f, Simulation<A> m)
        {
            FSharpFunc<Run, A> g = m.Invoke;
            return new Simulation<B>(Fn.F<Run, B>(r => f.Invoke(g.Invoke(r))));
        }

        public static Simulation<C> Lift2<A, B, C>(FSharpFunc<A, FSharpFunc<B, C>> f, Simulation<A> ma, Simulation<B> mb)
        {
            FSharpFunc<Run, A> ga = ma.Invoke;
            FSharpFunc<Run, B> gb = mb.Invoke;
            return new Simulation<C>(Fn.F<Run, C>(r => Fn.Invoke2(f, ga.Invoke(r), gb.Invoke(r))));
        }

        public static Simulation<B> Ap<A, B>(Simulation<FSharpFunc<A, B>> mf, Simulation<A> m)
        {
            FSharpFunc<Run, FSharpFunc<A, B>> gf = mf.Invoke;
            FSharpFunc<Run, A> g = m.Invoke;
            return new Simulation<B>(Fn.F<Run, B>(r => gf.Invoke(r).Invoke(g.Invoke(r))));
        }

        /// <summary>Computes the simulation once a run.</summary>
        public static Simulation<T> Memo<T>(Simulation<T> m)
        {
            object key = new object();
            FSharpFunc<Run, T> g = m.Invoke;
            return new Simulation<T>(Fn.F<Run, T>(r => r.Memo(key, () => g.Invoke(r))));
        }

        public static Simulation<T[]> OfArray<T>(Simulation<T>[] ms) =>
            new Simulation<T[]>(Fn.F<Run, T[]>(r => Array.ConvertAll(ms, m => m.Invoke.Invoke(r))));

        public static Simulation<B> MapDelegate<A, B>(Func<A, B> f, Simulation<A> m) => Map(FuncConvert.FromFunc(f), m);

        /// <summary>Runs the simulation within a new run of the given specs and gives its result.</summary>
        public static T Run<T>(Specs specs, Simulation<T> m) => RunIndex(specs, 0, 1, m);

        internal static T RunIndex<T>(Specs specs, int index, int count, Simulation<T> m)
        {
            Run run = new Run(specs, index, count);
            T result = m.Invoke.Invoke(run);
            run.RunToStop();
            return result;
        }

    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class DynamicsModule
    {
        public static Dynamics<B> Map<A, B>(FSharpFunc<A, B> f, Dynamics<A> m) =>
            new Dynamics<B>(Fn.F<Point, B>(p => f.Invoke(m.Invoke.Invoke(p))));

        public static Dynamics<C> Lift2<A, B, C>(FSharpFunc<A, FSharpFunc<B, C>> f, Dynamics<A> ma, Dynamics<B> mb) =>
            new Dynamics<C>(Fn.F<Point, C>(p => Fn.Invoke2(f, ma.Invoke.Invoke(p), mb.Invoke.Invoke(p))));

        public static Dynamics<B> Ap<A, B>(Dynamics<FSharpFunc<A, B>> mf, Dynamics<A> m) =>
            new Dynamics<B>(Fn.F<Point, B>(p => mf.Invoke.Invoke(p).Invoke(m.Invoke.Invoke(p))));

        /// <summary>The current modelling time.</summary>
        public static Dynamics<double> Time { get; } = new Dynamics<double>(Fn.F<Point, double>(p => p.Time));

        /// <summary>The current integration iteration.</summary>
        public static Dynamics<int> IntegIteration { get; } = new Dynamics<int>(Fn.F<Point, int>(p => p.Iteration));

        /// <summary>Computes the dynamics at the start time of the run.</summary>
        public static Simulation<T> RunInStartTime<T>(Dynamics<T> m) =>
            new Simulation<T>(Fn.F<Run, T>(r => m.Invoke.Invoke(r.StartPoint)));

        /// <summary>Holds the value computed at the integration time points between them.</summary>
        public static Dynamics<T> Discrete<T>(Dynamics<T> m) =>
            new Dynamics<T>(Fn.F<Point, T>(p => p.Phase == 0 ? m.Invoke.Invoke(p) : m.Invoke.Invoke(p.Run.IntegPoint(Specs.GridIteration(p)))));

        /// <summary>Computes the dynamics once at each integration time point of a run.</summary>
        internal static Dynamics<T> MemoIntegTimes<T>(Dynamics<T> m)
        {
            object key = new object();
            return new Dynamics<T>(Fn.F<Point, T>(p =>
            {
                Dictionary<int, T> values = p.Run.Memo(key, () => new Dictionary<int, T>());
                int n = Specs.GridIteration(p);
                if (values.TryGetValue(n, out T value))
                    return value;
                value = m.Invoke.Invoke(p.Run.IntegPoint(n));
                values[n] = value;
                return value;
            }));
        }

        private static Dynamics<R> MemoRandom<A, R>(Dynamics<A> args, Func<Generator, A, R> draw) =>
            MemoIntegTimes(new Dynamics<R>(Fn.F<Point, R>(p => draw(p.Run.Generator, args.Invoke.Invoke(p)))));

        private static Dynamics<Tuple<A, B>> Pair<A, B>(Dynamics<A> a, Dynamics<B> b) =>
            new Dynamics<Tuple<A, B>>(Fn.F<Point, Tuple<A, B>>(p => Tuple.Create(a.Invoke.Invoke(p), b.Invoke.Invoke(p))));

        public static Dynamics<double> MemoRandomUniform(Dynamics<double> min, Dynamics<double> max) =>
            MemoRandom(Pair(min, max), (g, a) => g.Uniform(a.Item1, a.Item2));

        public static Dynamics<int> MemoRandomUniformInt(Dynamics<int> min, Dynamics<int> max) =>
            MemoRandom(Pair(min, max), (g, a) => g.UniformInt(a.Item1, a.Item2));

        public static Dynamics<double> MemoRandomTriangular(Dynamics<double> min, Dynamics<double> median, Dynamics<double> max) =>
            MemoRandom(Pair(Pair(min, median), max), (g, a) => g.Triangular(a.Item1.Item1, a.Item1.Item2, a.Item2));

        public static Dynamics<double> MemoRandomNormal(Dynamics<double> mean, Dynamics<double> deviation) =>
            MemoRandom(Pair(mean, deviation), (g, a) => g.Normal(a.Item1, a.Item2));

        public static Dynamics<double> MemoRandomExponential(Dynamics<double> mean) =>
            MemoRandom(mean, (g, a) => g.Exponential(a));

        public static Dynamics<double> MemoRandomErlang(Dynamics<double> scale, Dynamics<int> shape) =>
            MemoRandom(Pair(scale, shape), (g, a) => g.Erlang(a.Item1, a.Item2));

        public static Dynamics<int> MemoRandomPoisson(Dynamics<double> mean) =>
            MemoRandom(mean, (g, a) => g.Poisson(a));

        public static Dynamics<int> MemoRandomBinomial(Dynamics<double> probability, Dynamics<int> trials) =>
            MemoRandom(Pair(probability, trials), (g, a) => g.Binomial(a.Item1, a.Item2));
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class EventiveModule
    {
        public static Eventive<B> Map<A, B>(FSharpFunc<A, B> f, Eventive<A> m) =>
            new Eventive<B>(Fn.F<Point, B>(p => f.Invoke(m.Invoke.Invoke(p))));

        public static Eventive<C> Lift2<A, B, C>(FSharpFunc<A, FSharpFunc<B, C>> f, Eventive<A> ma, Eventive<B> mb) =>
            new Eventive<C>(Fn.F<Point, C>(p => Fn.Invoke2(f, ma.Invoke.Invoke(p), mb.Invoke.Invoke(p))));

        public static Eventive<B> Ap<A, B>(Eventive<FSharpFunc<A, B>> mf, Eventive<A> m) =>
            new Eventive<B>(Fn.F<Point, B>(p => mf.Invoke.Invoke(p).Invoke(m.Invoke.Invoke(p))));

        public static Eventive<T[]> OfArray<T>(Eventive<T>[] ms) =>
            new Eventive<T[]>(Fn.F<Point, T[]>(p => Array.ConvertAll(ms, m => m.Invoke.Invoke(p))));

        public static Eventive<FSharpList<T>> OfList<T>(FSharpList<Eventive<T>> ms) =>
            new Eventive<FSharpList<T>>(Fn.F<Point, FSharpList<T>>(p => ListModule.Map(Fn.F<Eventive<T>, T>(m => m.Invoke.Invoke(p)), ms)));

        public static Eventive<T> FromDelegateGeneric<T>(Func<Point, T> f) => new Eventive<T>(Fn.F(f));

        public static Eventive<Unit> FromDelegate(EventiveDelegate action) =>
            new Eventive<Unit>(Fn.F<Point, Unit>(p =>
            {
                action(p);
                return null;
            }));

        /// <summary>Runs the computation and gives a disposable that does nothing.</summary>
        public static Eventive<IDisposable> ToDisposable(Eventive<Unit> m) =>
            new Eventive<IDisposable>(Fn.F<Point, IDisposable>(p =>
            {
                m.Invoke.Invoke(p);
                return Disposable.Empty;
            }));

        /// <summary>Runs the computation at the start time of the run.</summary>
        public static Simulation<T> RunInStartTime<T>(Eventive<T> m) =>
            new Simulation<T>(Fn.F<Run, T>(r => m.Invoke.Invoke(r.StartPoint)));

        /// <summary>
        /// Enqueues the computation at every integration time point from the current one on, and
        /// at the stages of the steps between them, with the given priority against the other
        /// events of the same time: each one, when it comes, enqueues the next, so a run holds one
        /// event of the computation at a time.
        /// </summary>
        public static Eventive<Unit> EnqueueWithNextPhasedIntegTimesByPriority(int priority, Eventive<Unit> m) =>
            new Eventive<Unit>(Fn.F<Point, Unit>(p =>
            {
                int n = p.Phase == 0 ? p.Iteration : p.Iteration + 1;
                EnqueueNext(p.Run, PhasedIntegPoints(p.Run, n).GetEnumerator(), priority, m);
                return null;
            }));

        private static IEnumerable<Point> PhasedIntegPoints(Run run, int from)
        {
            for (int i = from; i < run.Specs.IterationCount; i++)
            {
                foreach (int phase in run.Specs.Phases(i))
                {
                    yield return run.IntegPoint(i, phase);
                }
            }
        }

        private static void EnqueueNext(Run run, IEnumerator<Point> points, int priority, Eventive<Unit> m)
        {
            if (points.MoveNext())
            {
                Point target = points.Current;
                run.EventQueue.Enqueue(target.Time, Fn.F<Point, Unit>(_ =>
                {
                    EnqueueNext(run, points, priority, m);
                    return m.Invoke.Invoke(target);
                }), priority);
            }
        }

    }

    internal sealed class Disposable : IDisposable
    {
        private readonly Action action;
        private bool disposed;

        internal Disposable(Action action)
        {
            this.action = action;
        }

        internal static IDisposable Empty { get; } = new Disposable(null);

        public void Dispose()
        {
            if (disposed || action == null)
                return;
            disposed = true;
            action();
        }
    }

    /// <summary>The builder of simulation workflows.</summary>
    [Serializable]
    public sealed class SimulationBuilder
    {
        public Simulation<T> Return<T>(T value) => new Simulation<T>(Fn.F<Run, T>(r => value));

        public Simulation<Unit> Zero() => Return<Unit>(null);

        public Simulation<B> Bind<A, B>(Simulation<A> m, FSharpFunc<A, Simulation<B>> k) =>
            new Simulation<B>(Fn.F<Run, B>(r => k.Invoke(m.Invoke.Invoke(r)).Invoke.Invoke(r)));

        public Simulation<T> Combine<T>(Simulation<Unit> m1, Simulation<T> m2) =>
            new Simulation<T>(Fn.F<Run, T>(r =>
            {
                m1.Invoke.Invoke(r);
                return m2.Invoke.Invoke(r);
            }));

        public Simulation<T> Delay<T>(FSharpFunc<Unit, Simulation<T>> f) =>
            new Simulation<T>(Fn.F<Run, T>(r => f.Invoke(null).Invoke.Invoke(r)));
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class SimulationWorkflow
    {
        public static SimulationBuilder simulation { get; } = new SimulationBuilder();
    }

    /// <summary>The builder of eventive workflows.</summary>
    [Serializable]
    public sealed class EventiveBuilder
    {
        public Eventive<Unit> Zero() => new Eventive<Unit>(Fn.F<Point, Unit>(p => null));

    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class EventiveWorkflow
    {
        public static EventiveBuilder eventive { get; } = new EventiveBuilder();
    }
}
