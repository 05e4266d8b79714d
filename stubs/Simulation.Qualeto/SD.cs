// Stands in for the outside simulation library Simulation.Qualeto: only the members that the
// project's code calls, written from those callers.
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace Simulation.Qualeto
{
    /// <summary>The functions of system dynamics: integrals, smoothing and delays.</summary>
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class SD
    {
        /// <summary>
        /// The integral of the derivative from the initial value, by the method of the run's specs.
        /// The derivative is lazy, so it may refer to the integral itself.
        /// </summary>
        public static Dynamics<double> Integ(Lazy<Dynamics<double>> derivative, Dynamics<double> initial)
        {
            object key = new object();
            return new Dynamics<double>(Fn.F<Point, double>(p => p.Run.Memo(key, () => new Integral(p.Run, derivative, initial)).At(p)));
        }

        /// <summary>The exponential smoothing of the n-th order of x over the smoothing time, from the initial value.</summary>
        public static Dynamics<double> SmoothNI(Lazy<Dynamics<double>> x, Lazy<Dynamics<double>> time, int order, Dynamics<double> initial)
        {
            if (order <= 0)
                throw new ArgumentException("The order must be positive.", nameof(order));
            Dynamics<double> input = new Dynamics<double>(Fn.F<Point, double>(p => x.Value.Invoke.Invoke(p)));
            Dynamics<double> stage = null;
            for (int i = 0; i < order; i++)
            {
                Dynamics<double> previous = stage ?? input;
                Dynamics<double> current = null;
                current = Integ(new Lazy<Dynamics<double>>(() => new Dynamics<double>(Fn.F<Point, double>(p =>
                    (previous.Invoke.Invoke(p) - current.Invoke.Invoke(p)) * order / time.Value.Invoke.Invoke(p)))), initial);
                stage = current;
            }
            return stage;
        }

        /// <summary>The material delay of the n-th order of x by the delay time; the output starts at the initial value.</summary>
        public static Dynamics<double> DelayNI(Lazy<Dynamics<double>> x, Dynamics<double> delay, int order, Dynamics<double> initial)
        {
            if (order <= 0)
                throw new ArgumentException("The order must be positive.", nameof(order));
            Dynamics<double> inflow = new Dynamics<double>(Fn.F<Point, double>(p => x.Value.Invoke.Invoke(p)));
            Dynamics<double> outflow = null;
            for (int i = 0; i < order; i++)
            {
                Dynamics<double> stageInflow = outflow ?? inflow;
                Dynamics<double> stock = null;
                Dynamics<double> stageOutflow = new Dynamics<double>(Fn.F<Point, double>(p => stock.Invoke.Invoke(p) * order / delay.Invoke.Invoke(p)));
                stock = Integ(new Lazy<Dynamics<double>>(() => new Dynamics<double>(Fn.F<Point, double>(p =>
                    stageInflow.Invoke.Invoke(p) - stageOutflow.Invoke.Invoke(p)))),
                    new Dynamics<double>(Fn.F<Point, double>(p => initial.Invoke.Invoke(p) * delay.Invoke.Invoke(p) / order)));
                outflow = stageOutflow;
            }
            return outflow;
        }

        /// <summary>The values of one integral within one run.</summary>
        private sealed class Integral
        {
            private readonly Run run;
            private readonly Lazy<Dynamics<double>> derivative;
            private readonly Dynamics<double> initial;
            private readonly List<double> values = new List<double>();
            private readonly Dictionary<long, double> rates = new Dictionary<long, double>();

            internal Integral(Run run, Lazy<Dynamics<double>> derivative, Dynamics<double> initial)
            {
                this.run = run;
                this.derivative = derivative;
                this.initial = initial;
            }

            internal double At(Point p) => p.Phase > 0 ? Stage(p.Iteration, p.Phase) : Value(p.Iteration);

            private double Value(int n)
            {
                if (values.Count == 0)
                    values.Add(initial.Invoke.Invoke(run.IntegPoint(0)));
                while (values.Count <= n)
                {
                    int next = values.Count;
                    double y = values[next - 1];
                    double dt = run.Specs.DT;
                    double value;
                    switch (run.Specs.Method.Tag)
                    {
                        case Method.Tags.Euler:
                            value = y + dt * Rate(next - 1, 0);
                            break;
                        case Method.Tags.RungeKutta2:
                            value = y + dt / 2 * (Rate(next - 1, 0) + Rate(next, 1));
                            break;
                        default:
                            value = y + dt / 6 * (Rate(next - 1, 0) + 2 * Rate(next, 1) + 2 * Rate(next, 2) + Rate(next, 3));
                            break;
                    }
                    if (values.Count == next)
                        values.Add(value);
                }
                return values[n];
            }

            /// <summary>The value at a stage of the step that leads to iteration n.</summary>
            private double Stage(int n, int phase)
            {
                double y = Value(n - 1);
                double dt = run.Specs.DT;
                if (run.Specs.Method.Tag == Method.Tags.RungeKutta4)
                {
                    switch (phase)
                    {
                        case 1:
                            return y + dt / 2 * Rate(n - 1, 0);
                        case 2:
                            return y + dt / 2 * Rate(n, 1);
                        default:
                            return y + dt * Rate(n, 2);
                    }
                }
                return y + dt * Rate(n - 1, 0);
            }

            /// <summary>The derivative at the point of the iteration and phase, computed once.</summary>
            private double Rate(int m, int phase)
            {
                long key = (long)m * 4 + phase;
                if (rates.TryGetValue(key, out double rate))
                    return rate;
                rate = derivative.Value.Invoke.Invoke(run.IntegPoint(m, phase));
                rates[key] = rate;
                return rate;
            }
        }
    }
}
