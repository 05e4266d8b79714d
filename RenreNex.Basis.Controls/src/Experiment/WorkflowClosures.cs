using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Experiments;
using Simulation.Qualeto.Results;

namespace Experiment
{
    internal static class WorkflowClosures
    {
        /// <summary>
        /// Makes the predefined signals of the run and, at its start time, starts each renderer of
        /// the job on them and on the results of the run; what the renderers give is disposed at the
        /// stop time.
        /// </summary>
        [Serializable]
        internal sealed class ExperimentSignalSetInitializer : FSharpFunc<Run, Unit>
        {
            public ExperimentJob Job;

            internal ExperimentSignalSetInitializer(ExperimentJob job)
            {
                this.Job = job;
            }

            public override Unit Invoke(Run run)
            {
                PredefinedSignalSet signals = PredefinedSignalSetModule.Create().Invoke.Invoke(run);
                ResultSet results = this.Job.ResultSimulation.Invoke.Invoke(run);
                Eventive<Unit> start = new Eventive<Unit>(FuncConvert.FromFunc<Point, Unit>(p =>
                {
                    List<IDisposable> rendered = new List<IDisposable>();
                    foreach (IExperimentRenderer renderer in this.Job.Renderers)
                    {
                        rendered.Add(renderer.Simulate(signals, results).Invoke.Invoke(p));
                    }
                    signals.SignalInStopTime.Subscribe(FuncConvert.FromFunc<double, Eventive<Unit>>(t =>
                        new Eventive<Unit>(FuncConvert.FromFunc<Point, Unit>(q =>
                        {
                            foreach (IDisposable d in rendered)
                            {
                                d?.Dispose();
                            }
                            return null;
                        })))).Invoke.Invoke(p);
                    return null;
                }));
                return EventiveModule.RunInStartTime(start).Invoke.Invoke(run);
            }
        }
    }
}
