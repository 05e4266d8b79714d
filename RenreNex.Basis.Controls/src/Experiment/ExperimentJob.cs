/*
 * Holds the parts of one experiment run: its renderer list, a result simulation and the active
 * experiment. It builds a unit-returning simulation whose initializer is given this job.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;

namespace Experiment
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    internal class ExperimentJob
    {
        internal FSharpList<Simulation.Qualeto.Experiments.IExperimentRenderer> Renderers;
        internal Simulation.Qualeto.Simulation<Simulation.Qualeto.Results.ResultSet> ResultSimulation;
        internal Simulation.Qualeto.Experiments.Experiment ActiveExperiment;

        internal Simulation.Qualeto.Simulation<Microsoft.FSharp.Core.Unit> BuildSimulation()
        {
            // Each call builds a new simulation, passing the whole job to the initializer.
            return new Simulation.Qualeto.Simulation<Microsoft.FSharp.Core.Unit>(new WorkflowClosures.ExperimentSignalSetInitializer(this));
        }
    }
}
