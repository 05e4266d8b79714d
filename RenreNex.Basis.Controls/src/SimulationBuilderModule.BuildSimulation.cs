/*
 * Turns a model, replication settings, a run and a specs value into a deferred simulation that
 * yields a ResultSet. The specs choose the integration method and the kind of random number
 * generator, and these choices are recorded on one SimulationContext before anything runs. The
 * nested FSharpFunc<Run, T> classes are closures: each reads its inputs from a Simulation or
 * Parameter for the given Run, builds a simulation through a BuildSimulation overload and invokes
 * it with that same Run. SequencedSimulation runs a Unit setup step and then the result-producing
 * body.
 */
using System.Threading.Tasks;

using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

using Simulation.Qualeto;
using Simulation.Qualeto.Results;

using RenreNex.Lang.Simulations;

[RequireQualifiedAccess]
[CompilationRepresentation(CompilationRepresentationFlags.ModuleSuffix)]
public static partial class SimulationBuilderModule
{
    /// <summary>
    /// Builds nothing eagerly. Each call creates a fresh SimulationContext, so contexts are not
    /// shared between built simulations.
    /// </summary>
    internal static Simulation<ResultSet> BuildSimulation(
        SimulationModel model,
        int replications,
        int batchSize,
        Run run,
        Specs specs)
    {
        var SCtx = new SimulationContext();
        // SCtx2 refers to the same context object as SCtx, so the method chosen through it is seen
        // by ContextSimulation below.
        var SCtx2 = SCtx;

        // The union tag picks the integration method: 1 gives RungeKutta2 and 2 gives RungeKutta4.
        // Tag 0 and any other tag give Euler.
        switch (specs.Method.Tag)
        {
            case 0:
            default:
                SCtx2.Method = SimulationMethod.Euler;
                break;
            case 1:
                SCtx2.Method = SimulationMethod.RungeKutta2;
                break;
            case 2:
                SCtx2.Method = SimulationMethod.RungeKutta4;
                break;
        }
        Simulation<Unit> SPart;
        // Randomness setup: tag 0 and any unlisted tag give Simple, 1 a seeded simple generator, 2
        // Strong. Every supported branch leaves SPart as the empty Zero workflow.
        switch (specs.GeneratorType.Tag)
        {
            case 0:
            default:
                SCtx.Randomness = SimulationRandomness.Simple;
                SPart = SimulationWorkflow.simulation.Zero();
                break;
            case 1:
                // The cast holds only because tag 1 identifies the SimpleGeneratorWithSeed case;
                // its Item field carries the seed stored on the context.
                var SGen = (GeneratorType.SimpleGeneratorWithSeed)specs.GeneratorType;
                var SSeed = SGen.Item;
                SCtx.Randomness = SimulationRandomness.SimpleWithSeed;
                SCtx.RandomSeed = SSeed;
                SPart = SimulationWorkflow.simulation.Zero();
                break;
            case 2:
                SCtx.Randomness = SimulationRandomness.Strong;
                SPart = SimulationWorkflow.simulation.Zero();
                break;
            case 3:
                // The FSharp.Core failwithf-style call raises an exception with this message. A
                // custom generator therefore stops the build here, before any simulation object is
                // created.
                PrintfModule.PrintFormatToStringThenFail<Unit, Unit>
                    (new PrintfFormat<Unit, Unit, string, Unit, Unit>
                     ("Unsupported custom random number generator!"));
                SPart = SimulationWorkflow.simulation.Zero();
                break;
        }

        // The context is passed by reference after both switches have configured it.
        // ContextSimulation reads it only when the result is invoked.
        var SResultPart = new Simulation<ResultSet>(
                new ContextSimulation(model, replications, batchSize, run, SCtx));
        // Wrapping in SequencedSimulation makes the Zero setup part run before the context-based
        // body for every Run.
        return new Simulation<ResultSet>(
                new SequencedSimulation(SPart, SResultPart));
    }

    /// <summary>
    /// Defers building until invocation by calling the two-argument overload with the stored model
    /// and null.
    /// </summary>
    internal sealed class ModelSimulation : FSharpFunc<Run, ResultSet>
    {
        public SimulationModel Model;

        internal ModelSimulation(SimulationModel model)
        {
            Model = model;
        }

        public override ResultSet Invoke(Run run)
        {
            var simulation = BuildSimulation(Model, null);
            return simulation.Invoke.Invoke(run);
        }
    }

    /// <summary>
    /// Evaluates the wrapped int parameter for the given Run and returns its value unchanged.
    /// </summary>
    internal sealed class IntParameterReader : FSharpFunc<Run, int>
    {
        public Parameter<int> Parameter;

        internal IntParameterReader(Parameter<int> parameter)
        {
            Parameter = parameter;
        }

        public override int Invoke(Run run)
        {
            return Parameter.Invoke.Invoke(run);
        }
    }

    /// <summary>
    /// Behaves the same way as IntParameterReader: it evaluates the parameter for the Run and
    /// returns its result.
    /// </summary>
    internal sealed class IntParameterValue : FSharpFunc<Run, int>
    {
        public Parameter<int> Parameter;

        internal IntParameterValue(Parameter<int> parameter)
        {
            Parameter = parameter;
        }

        public override int Invoke(Run run)
        {
            return Parameter.Invoke.Invoke(run);
        }
    }

    /// <summary>
    /// Lets a Run be computed from another Run through a parameter.
    /// </summary>
    internal sealed class RunParameterReader : FSharpFunc<Run, Run>
    {
        public Parameter<Run> Parameter;

        internal RunParameterReader(Parameter<Run> parameter)
        {
            Parameter = parameter;
        }

        public override Run Invoke(Run run)
        {
            return Parameter.Invoke.Invoke(run);
        }
    }

    /// <summary>
    /// Yields the Specs that the parameter produces for the given Run.
    /// </summary>
    internal sealed class SpecsParameterReader : FSharpFunc<Run, Specs>
    {
        public Parameter<Specs> Parameter;

        internal SpecsParameterReader(Parameter<Specs> parameter)
        {
            Parameter = parameter;
        }

        public override Specs Invoke(Run run)
        {
            return Parameter.Invoke.Invoke(run);
        }
    }

    /// <summary>
    /// Defers the choice of method and generator until a Run is known. The Run argument is used
    /// both to read the specs and to execute the result, while CurrentRun is only the build
    /// argument.
    /// </summary>
    internal sealed class SpecsDependentSimulation : FSharpFunc<Run, ResultSet>
    {
        public SimulationModel Model;
        public int Replications;
        public int BatchSize;
        public Run CurrentRun;
        public Simulation<Specs> SpecsSource;

        internal SpecsDependentSimulation(SimulationModel model, int replications, int batchSize, Run currentRun, Simulation<Specs> specsSource)
        {
            Model = model;
            Replications = replications;
            BatchSize = batchSize;
            CurrentRun = currentRun;
            SpecsSource = specsSource;
        }

        public override ResultSet Invoke(Run run)
        {
            // The specs are read first because they decide how BuildSimulation configures the new
            // context.
            var specs = SpecsSource.Invoke.Invoke(run);
            var simulation = BuildSimulation(Model, Replications, BatchSize, CurrentRun, specs);
            return simulation.Invoke.Invoke(run);
        }
    }

    /// <summary>
    /// Computes the run to build with from RunSource, then delegates to the four-argument
    /// BuildSimulation overload.
    /// </summary>
    internal sealed class RunDependentSimulation : FSharpFunc<Run, ResultSet>
    {
        public SimulationModel Model;
        public int Replications;
        public int BatchSize;
        public Simulation<Run> RunSource;

        internal RunDependentSimulation(SimulationModel model, int replications, int batchSize, Simulation<Run> runSource)
        {
            Model = model;
            Replications = replications;
            BatchSize = batchSize;
            RunSource = runSource;
        }

        public override ResultSet Invoke(Run run)
        {
            // currentRun feeds only the build; the original run is still the one passed to the
            // built simulation.
            var currentRun = RunSource.Invoke.Invoke(run);
            var simulation = BuildSimulation(Model, Replications, BatchSize, currentRun);
            return simulation.Invoke.Invoke(run);
        }
    }

    /// <summary>
    /// Count stays fixed. The second int comes from CountSource for each Run and is passed as the
    /// third BuildSimulation argument.
    /// </summary>
    internal sealed class IntDependentSimulation : FSharpFunc<Run, ResultSet>
    {
        public SimulationModel Model;
        public int Count;
        public Simulation<int> CountSource;

        internal IntDependentSimulation(SimulationModel model, int count, Simulation<int> countSource)
        {
            Model = model;
            Count = count;
            CountSource = countSource;
        }

        public override ResultSet Invoke(Run run)
        {
            // Because the value is read on every invocation, different runs can build simulations
            // with different ints.
            int value = CountSource.Invoke.Invoke(run);
            var simulation = BuildSimulation(Model, Count, value);
            return simulation.Invoke.Invoke(run);
        }
    }

    /// <summary>
    /// Reads a single int per Run and passes it to the two-argument BuildSimulation overload with
    /// the model.
    /// </summary>
    internal sealed class ModelIntSimulation : FSharpFunc<Run, ResultSet>
    {
        public SimulationModel Model;
        public Simulation<int> IntSource;

        internal ModelIntSimulation(SimulationModel model, Simulation<int> intSource)
        {
            Model = model;
            IntSource = intSource;
        }

        public override ResultSet Invoke(Run run)
        {
            int value = IntSource.Invoke.Invoke(run);
            var simulation = BuildSimulation(Model, value);
            return simulation.Invoke.Invoke(run);
        }
    }

    /// <summary>
    /// Holds everything needed to build the final simulation, including the already configured
    /// context. It rebuilds through the six-argument overload each time it is invoked.
    /// </summary>
    internal sealed class ContextSimulation : FSharpFunc<Run, ResultSet>
    {
        public SimulationModel Model;
        public int Replications;
        public int BatchSize;
        public Run CurrentRun;
        public SimulationContext Context;

        internal ContextSimulation(SimulationModel model, int replications, int batchSize, Run currentRun, SimulationContext context)
        {
            Model = model;
            Replications = replications;
            BatchSize = batchSize;
            CurrentRun = currentRun;
            Context = context;
        }

        public override ResultSet Invoke(Run run)
        {
            var simulation = BuildSimulation(Model, Replications, BatchSize, CurrentRun, Context, null);
            return simulation.Invoke.Invoke(run);
        }
    }

    /// <summary>
    /// Runs Setup for its side effects, discards its Unit result, then returns the Body's
    /// ResultSet.
    /// </summary>
    internal sealed class SequencedSimulation : FSharpFunc<Run, ResultSet>
    {
        public Simulation<Unit> Setup;
        public Simulation<ResultSet> Body;

        internal SequencedSimulation(Simulation<Unit> setup, Simulation<ResultSet> body)
        {
            Setup = setup;
            Body = body;
        }

        public override ResultSet Invoke(Run run)
        {
            // Setup must run first so any work it does happens before the body evaluates.
            Setup.Invoke.Invoke(run);
            return Body.Invoke.Invoke(run);
        }
    }
}
