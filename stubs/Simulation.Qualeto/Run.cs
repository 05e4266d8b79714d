// Stands in for the outside simulation library Simulation.Qualeto: only the members that the
// project's code calls, written from those callers.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Microsoft.FSharp.Core;

namespace Simulation.Qualeto
{
    /// <summary>One simulation run: its specs, its place in the series, its event queue and generator.</summary>
    public sealed class Run
    {
        private readonly Dictionary<object, object> memo = new Dictionary<object, object>();

        internal Run(Specs specs, int index, int count)
        {
            Specs = specs;
            Index = index;
            Count = count;
            EventQueue = new EventQueue(this);
            Generator = new Generator(specs.GeneratorType, index);
        }

        internal Specs Specs { get; }

        internal int Index { get; }

        internal int Count { get; }

        internal EventQueue EventQueue { get; }

        internal Generator Generator { get; }

        internal T Memo<T>(object key, Func<T> create)
        {
            if (memo.TryGetValue(key, out object value))
                return (T)value;
            T result = create();
            memo[key] = result;
            return result;
        }

        internal Point IntegPoint(int iteration, int phase = 0) =>
            new Point(this, Specs.PhaseTime(iteration, phase), iteration, phase);

        internal Point StartPoint => IntegPoint(0);

        public Point IntegStartPoint => StartPoint;

        /// <summary>The point at an arbitrary time, as an event sees it.</summary>
        internal Point PointAt(double t)
        {
            int n = Specs.IterationAt(t);
            if (n > Specs.IterationCount - 1)
                n = Specs.IterationCount - 1;
            return Math.Abs(Specs.IntegTime(n) - t) < 1e-9 * Math.Max(1.0, Math.Abs(t)) ? new Point(this, t, n, 0) : new Point(this, t, n, -1);
        }

        /// <summary>Runs the events of the queue up to the stop time.</summary>
        internal void RunToStop()
        {
            EventQueue.RunUntil(Specs.IntegTime(Specs.IterationCount - 1), true);
        }
    }

    /// <summary>A point in modelling time within a run.</summary>
    public sealed class Point
    {
        internal Point(Run run, double time, int iteration, int phase)
        {
            Run = run;
            Time = time;
            Iteration = iteration;
            Phase = phase;
        }

        public Run Run { get; }

        internal Specs Specs => Run.Specs;

        public double Time { get; }

        /// <summary>The integration iteration: the latest whose time is not after this point, or the one that a stage leads to.</summary>
        public int Iteration { get; }

        /// <summary>0 at an integration time; 1 to 3 at the stages of the step that leads to the iteration; -1 between the integration times.</summary>
        public int Phase { get; }

        public override string ToString() => "Point(t = " + Time + ", n = " + Iteration + ", phase = " + Phase + ")";
    }

    /// <summary>The queue of events in modelling time.</summary>
    internal sealed class EventQueue
    {
        private readonly Run run;
        private readonly PriorityQueue<FSharpFunc<Point, Unit>, (double Time, int Priority, long Seq)> queue =
            new PriorityQueue<FSharpFunc<Point, Unit>, (double, int, long)>(Comparer<(double Time, int Priority, long Seq)>.Create((a, b) =>
            {
                int c = a.Time.CompareTo(b.Time);
                if (c != 0)
                    return c;
                c = b.Priority.CompareTo(a.Priority);
                return c != 0 ? c : a.Seq.CompareTo(b.Seq);
            }));
        private long seq;
        private bool busy;

        internal EventQueue(Run run)
        {
            this.run = run;
            Time = run.Specs.StartTime;
        }

        /// <summary>The time of the event being processed or last processed.</summary>
        internal double Time { get; private set; }

        internal int Count => queue.Count;

        /// <summary>Stops the run between two events once cancelled.</summary>
        internal System.Threading.CancellationToken Cancellation { get; set; }

        internal void Enqueue(double time, FSharpFunc<Point, Unit> action, int priority = 0)
        {
            queue.Enqueue(action, (time, priority, seq++));
        }

        /// <summary>Processes the events up to time t in their order (the events at t too when inclusive).</summary>
        internal void RunUntil(double t, bool inclusive)
        {
            if (busy)
                return;
            busy = true;
            try
            {
                while (queue.TryPeek(out FSharpFunc<Point, Unit> action, out (double Time, int Priority, long Seq) key) &&
                       (key.Time < t || (inclusive && key.Time <= t)))
                {
                    Cancellation.ThrowIfCancellationRequested();
                    queue.Dequeue();
                    Time = key.Time;
                    action.Invoke(run.PointAt(key.Time));
                }
                if (t > Time)
                    Time = t;
            }
            finally
            {
                busy = false;
            }
        }
    }

    /// <summary>The pseudo-random number generator of a run.</summary>
    internal sealed class Generator
    {
        private readonly Random random;
        private readonly RandomNumberGenerator strong;
        private double? spareNormal;

        internal Generator(GeneratorType type, int runIndex)
        {
            if (type is GeneratorType.SimpleGeneratorWithSeed withSeed)
                random = new Random(unchecked(withSeed.Item * 31 + runIndex * 7919));
            else if (type != null && type.Tag == GeneratorType.Tags.StrongGenerator)
                strong = RandomNumberGenerator.Create();
            else
                random = new Random();
        }

        /// <summary>A uniform number in [0, 1).</summary>
        internal double NextDouble()
        {
            if (random != null)
                return random.NextDouble();
            Span<byte> bytes = stackalloc byte[8];
            strong.GetBytes(bytes);
            return (BitConverter.ToUInt64(bytes) >> 11) * (1.0 / (1UL << 53));
        }

        internal double Uniform(double min, double max) => min + (max - min) * NextDouble();

        internal int UniformInt(int min, int max) => min + (int)Math.Floor((max - min + 1.0) * NextDouble());

        internal double Triangular(double min, double median, double max)
        {
            double u = NextDouble();
            if (max <= min)
                return min;
            double c = (median - min) / (max - min);
            return u < c ? min + Math.Sqrt(u * (max - min) * (median - min)) : max - Math.Sqrt((1 - u) * (max - min) * (max - median));
        }

        internal double Normal(double mean, double deviation)
        {
            double z;
            if (spareNormal.HasValue)
            {
                z = spareNormal.Value;
                spareNormal = null;
            }
            else
            {
                double u1 = 1.0 - NextDouble();
                double u2 = NextDouble();
                double r = Math.Sqrt(-2.0 * Math.Log(u1));
                z = r * Math.Cos(2 * Math.PI * u2);
                spareNormal = r * Math.Sin(2 * Math.PI * u2);
            }
            return mean + deviation * z;
        }

        internal double Exponential(double mean) => -mean * Math.Log(1.0 - NextDouble());

        internal double Erlang(double scale, int shape)
        {
            double product = 1.0;
            for (int i = 0; i < shape; i++)
                product *= 1.0 - NextDouble();
            return -scale * Math.Log(product);
        }

        internal int Poisson(double mean)
        {
            double limit = Math.Exp(-mean);
            double product = NextDouble();
            int k = 0;
            while (product > limit)
            {
                product *= NextDouble();
                k++;
            }
            return k;
        }

        internal int Binomial(double probability, int trials)
        {
            int k = 0;
            for (int i = 0; i < trials; i++)
                if (NextDouble() < probability)
                    k++;
            return k;
        }
    }
}
