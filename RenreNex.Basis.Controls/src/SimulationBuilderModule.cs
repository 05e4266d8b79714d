using Microsoft.FSharp.Core;

using Simulation.Qualeto;
using Simulation.Qualeto.Results;

using RenreNex.Lang.Simulations;

public static partial class SimulationBuilderModule
{
    /// <summary>
    /// Reads the run index and builds the simulation with it.
    /// </summary>
    internal static Simulation<ResultSet> BuildSimulation(SimulationModel model, Unit unitVar)
    {
        var SIndex = new Simulation<int>(new IntParameterReader(ParameterModule.RunIndex));
        return new Simulation<ResultSet>(new ModelIntSimulation(model, SIndex));
    }

    /// <summary>
    /// Reads the run count and builds the simulation with the given run index and that count.
    /// </summary>
    internal static Simulation<ResultSet> BuildSimulation(SimulationModel model, int replications)
    {
        var SCount = new Simulation<int>(new IntParameterValue(ParameterModule.RunCount));
        return new Simulation<ResultSet>(new IntDependentSimulation(model, replications, SCount));
    }

    /// <summary>
    /// Reads the current run and builds the simulation with it.
    /// </summary>
    internal static Simulation<ResultSet> BuildSimulation(SimulationModel model, int replications, int batchSize)
    {
        var SRun = new Simulation<Run>(new RunParameterReader(ParameterModule.RunParameter));
        return new Simulation<ResultSet>(new RunDependentSimulation(model, replications, batchSize, SRun));
    }

    /// <summary>
    /// Reads the specs of the run and builds the simulation with them.
    /// </summary>
    internal static Simulation<ResultSet> BuildSimulation(SimulationModel model, int replications, int batchSize, Run run)
    {
        var SSpecs = new Simulation<Specs>(new SpecsParameterReader(ParameterModule.RunSpecs));
        return new Simulation<ResultSet>(new SpecsDependentSimulation(model, replications, batchSize, run, SSpecs));
    }

    /// <summary>
    /// Launches the model in the run with the configured context and returns the simulation of its
    /// results.
    /// </summary>
    internal static Simulation<ResultSet> BuildSimulation(
        SimulationModel model,
        int replications,
        int batchSize,
        Run run,
        SimulationContext context,
        Unit unitVar)
    {
        var SRun = new SimulationRun(context, run, replications, batchSize);
        return SimulationIterators.SimulationResults(model.Simulate(SRun));
    }
}
