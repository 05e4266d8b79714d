// Stands in for the outside simulation library Simulation.Qualeto: only the members that the
// project's code calls, written from those callers.
using System;
using System.Collections.Generic;

namespace Simulation.Qualeto
{
    /// <summary>The method of integration.</summary>
    [Serializable]
    public sealed class Method
    {
        internal static class Tags
        {
            public const int Euler = 0;
            public const int RungeKutta2 = 1;
            public const int RungeKutta4 = 2;
        }

        private Method(int tag)
        {
            Tag = tag;
        }

        public int Tag { get; }

        public static Method Euler { get; } = new Method(Tags.Euler);

        public static Method RungeKutta2 { get; } = new Method(Tags.RungeKutta2);

        public static Method RungeKutta4 { get; } = new Method(Tags.RungeKutta4);

        public override string ToString() => Tag == Tags.Euler ? "Euler" : Tag == Tags.RungeKutta2 ? "RungeKutta2" : "RungeKutta4";
    }

    /// <summary>The kind of the pseudo-random number generator of a run.</summary>
    [Serializable]
    public class GeneratorType
    {
        internal static class Tags
        {
            public const int SimpleGenerator = 0;
            public const int SimpleGeneratorWithSeed = 1;
            public const int StrongGenerator = 2;
        }

        internal GeneratorType(int tag)
        {
            Tag = tag;
        }

        public int Tag { get; }

        public static GeneratorType SimpleGenerator { get; } = new GeneratorType(Tags.SimpleGenerator);

        public static GeneratorType StrongGenerator { get; } = new GeneratorType(Tags.StrongGenerator);

        public static GeneratorType NewSimpleGeneratorWithSeed(int item) => new SimpleGeneratorWithSeed(item);

        [Serializable]
        public sealed class SimpleGeneratorWithSeed : GeneratorType
        {
            internal SimpleGeneratorWithSeed(int item) : base(Tags.SimpleGeneratorWithSeed)
            {
                Item = item;
            }

            public int Item { get; }
        }
    }

    /// <summary>The specs of a simulation: the time span, the step, the method and the generator.</summary>
    [Serializable]
    public sealed class Specs
    {
        public Specs(double startTime, double stopTime, double dt, Method method, GeneratorType generatorType)
        {
            StartTime = startTime;
            StopTime = stopTime;
            DT = dt;
            Method = method;
            GeneratorType = generatorType;
        }

        public double StartTime { get; }

        public double StopTime { get; }

        public double DT { get; }

        public Method Method { get; }

        public GeneratorType GeneratorType { get; }

        /// <summary>The number of integration time points, the start and stop times included.</summary>
        public int IterationCount => (int)Math.Floor((StopTime - StartTime) / DT + 1e-7) + 1;

        /// <summary>The integration time points in ascending order.</summary>
        public IEnumerable<double> IntegTimes
        {
            get
            {
                int n = IterationCount;
                for (int i = 0; i < n; i++)
                    yield return IntegTime(i);
            }
        }

        internal double IntegTime(int iteration) => StartTime + iteration * DT;

        /// <summary>
        /// The stages of the step that comes to an iteration, in their order: the Runge-Kutta
        /// stages 1 to 3 (or 1), then phase 0 at the integration time itself.
        /// </summary>
        internal int[] Phases(int iteration) =>
            iteration == 0 || Method.Tag == Method.Tags.Euler ? new[] { 0 } :
            Method.Tag == Method.Tags.RungeKutta2 ? new[] { 1, 0 } : new[] { 1, 2, 3, 0 };

        /// <summary>
        /// The time of a stage of the step that comes to the given iteration: phase 0 is the
        /// integration time; the Runge-Kutta 4 stages 1 and 2 lie half a step before it.
        /// </summary>
        internal double PhaseTime(int iteration, int phase)
        {
            double t = IntegTime(iteration);
            return Method.Tag == Method.Tags.RungeKutta4 && (phase == 1 || phase == 2) ? t - DT / 2 : t;
        }

        /// <summary>The latest integration iteration whose value holds at the point.</summary>
        internal static int GridIteration(Point p) => p.Phase > 0 ? p.Iteration - 1 : p.Iteration;

        /// <summary>The iteration whose time is the latest integration time not after t.</summary>
        internal int IterationAt(double t)
        {
            int n = (int)Math.Floor((t - StartTime) / DT + 1e-7);
            return n < 0 ? 0 : n;
        }
    }
}
