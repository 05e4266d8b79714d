using System;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;

using Transaction = Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>;
using TransactionArrival = Simulation.Qualeto.Arrival<Microsoft.FSharp.Collections.FSharpMap<string, object>>;
using TransactionBlock = Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>;

namespace QualetoInterop;

/// <summary>Functions are adapted for the language.</summary>
public static partial class Arithmetic
{
    /// <summary>
    /// Accumulates the statistics.
    /// </summary>
    public static NumericValue TimingStatsAdd(NumericValue x, NumericValue instance, NumericValue v)
    {
        switch (v)
        {
            case NumericValue.TimingStatsIntValue intStats:
            {
                // The curried add function is applied one argument at a time. LiftBinary supplies
                // x, the next Apply supplies the converted instance, and the last Apply supplies
                // the existing statistics, which gives the updated TimingStats<int>.
                FSharpFunc<double, FSharpFunc<int, FSharpFunc<TimingStats<int>, TimingStats<int>>>> add =
                    AddIntSample.Instance;
                return NumericValue.Wrap(
                    ClosureFactory.Apply(
                        ClosureFactory.Apply(
                            ClosureFactory.LiftBinary(add, ToDouble(x)),
                            ToInt(instance)),
                        intStats.Item));
            }
            // This mirrors the integer case, except that instance stays a double. For example, an
            // instance value of 2.5 is passed to the add function unchanged instead of going
            // through ToInt.
            case NumericValue.TimingStatsDoubleValue doubleStats:
            {
                FSharpFunc<double, FSharpFunc<double, FSharpFunc<TimingStats<double>, TimingStats<double>>>> add =
                    AddDoubleSample.Instance;
                return NumericValue.Wrap(
                    ClosureFactory.Apply(
                        ClosureFactory.Apply(
                            ClosureFactory.LiftBinary(add, ToDouble(x)),
                            ToDouble(instance)),
                        doubleStats.Item));
            }
            // A null v matches neither type pattern, so it lands here as well. Because x and
            // instance are only converted inside a case, they are never checked when v is already
            // of the wrong kind.
            default:
                throw new NumericException("Expected the floating point value, integer number and TimingStats instance");
        }
    }

    /// <summary>
    /// Creates a block that terminates the transact.
    /// </summary>
    public static NumericValue TerminateBlock() =>
        NumericValue.Wrap(
            ProcessRef.Of(
                Boxed<Block<Transaction, Unit>>.Of(BlockModule.Terminate<Transaction>())));

    /// <summary>
    /// Creates a block that does noting with a transact.
    /// </summary>
    public static NumericValue IdentityBlock() =>
        NumericValue.Wrap(
            BlockNode.Of(
                Boxed<TransactionBlock>.Of(BlockModule.Identity<Transaction>())));

    /// <summary>
    /// Composes the blocks.
    /// </summary>
    public static NumericValue ComposeBlock(NumericValue x, NumericValue x2)
    {
        // The first argument must be a plain block. The variant of the second argument decides the
        // result: a BlockUnitValue chain is attached after the block, while another BlockValue is
        // composed with it into a longer block.
        if (x is NumericValue.BlockValue condition)
        {
            switch (x2)
            {
                case NumericValue.BlockUnitValue chain:
                    return NumericValue.Wrap(BlockComposer.Attach(condition.Item, chain.Item));
                case NumericValue.BlockValue block:
                    return NumericValue.Wrap(ProcessBuilders.Compose(condition.Item, block.Item));
            }
        }

        // This is reached when x is not a BlockValue, or when x2 is neither of the two block
        // variants, and null arguments end up here too.
        throw new NumericException("Expected block computations.");
    }

    /// <summary>
    /// Composes the action with a block.
    /// </summary>
    public static NumericValue DoAction(NumericValue x) =>
        x is NumericValue.ProcessorValue action
            ? NumericValue.Wrap(Mapper.ToDoActionExpression(action.Item))
            : throw new NumericException("Expected the action definition.");

    /// <summary>
    /// Composes the action with the memoization with a block.
    /// </summary>
    public static NumericValue MemoAction(NumericValue x) =>
        x is NumericValue.ProcessorValue action
            ? NumericValue.Wrap(Mapper.MemoizeAction(action.Item))
            : throw new NumericException("Expected the action definition.");

    /// <summary>
    /// Return an empty stream.
    /// </summary>
    public static NumericValue EmptyStream() =>
        NumericValue.Wrap(
            Matrix.Of(
                Boxed<Stream<TransactionArrival>>.Of(StreamModule.Empty<TransactionArrival>())));

    /// <summary>
    /// Take only the given number of items from the stream.
    /// </summary>
    public static NumericValue TakeStream(NumericValue stream, NumericValue count)
    {
        // The count is converted to int and wrapped as a Parameter<int> through ClosureFactory and
        // ArrayOps.GetScalar, because TakeFirst takes a parameter rather than a plain int.
        Matrix source = ToStream(stream);
        Parameter<int> items = ArrayOps.GetScalar<Parameter<int>>(ClosureFactory.ToParameter<int>(ToInt(count)));
        return NumericValue.Wrap(StreamFunctions.TakeFirst(source, items));
    }

    /// <summary>
    /// Return a stream with uniformly distributed random arrivals.
    /// </summary>
    public static NumericValue RandomStream(NumericValue min, NumericValue max)
    {
        // Both bounds are read as constants through the same wrap-and-extract pair. Nothing here
        // checks that min does not exceed max; that is left to RandomUniformMap.
        double minValue = ArrayOps.GetScalar<double>(ClosureFactory.ToConstant<double>(ToDouble(min)));
        double maxValue = ArrayOps.GetScalar<double>(ClosureFactory.ToConstant<double>(ToDouble(max)));
        return NumericValue.Wrap(
            Matrix.Of(
                Boxed<Stream<TransactionArrival>>.Of(
                    StreamExtraModule.RandomUniformMap(minValue, maxValue))));
    }

    /// <summary>
    /// Return a stream with uniformly distributed random integer arrivals.
    /// </summary>
    public static NumericValue RandomIntStream(NumericValue min, NumericValue max)
    {
        // The integer variant of RandomStream converts both bounds with ToInt before they are
        // extracted as int scalars.
        int minValue = ArrayOps.GetScalar<int>(ClosureFactory.ToConstant<int>(ToInt(min)));
        int maxValue = ArrayOps.GetScalar<int>(ClosureFactory.ToConstant<int>(ToInt(max)));
        return NumericValue.Wrap(
            Matrix.Of(
                Boxed<Stream<TransactionArrival>>.Of(
                    StreamExtraModule.RandomUniformIntMap(
                        minValue,
                        maxValue))));
    }

    /// <summary>
    /// Return a stream with triangular distributed arrivals.
    /// </summary>
    public static NumericValue TriangularStream(NumericValue min, NumericValue median, NumericValue max)
    {
        // The three values are passed positionally as min, median and max. Swapping the arguments
        // in the call would change the distribution without any error being raised here.
        double minValue = ArrayOps.GetScalar<double>(ClosureFactory.ToConstant<double>(ToDouble(min)));
        double medianValue = ArrayOps.GetScalar<double>(ClosureFactory.ToConstant<double>(ToDouble(median)));
        double maxValue = ArrayOps.GetScalar<double>(ClosureFactory.ToConstant<double>(ToDouble(max)));
        return NumericValue.Wrap(
            Matrix.Of(
                Boxed<Stream<TransactionArrival>>.Of(
                    StreamExtraModule.RandomTriangularMap(
                        minValue,
                        medianValue,
                        maxValue))));
    }

    /// <summary>
    /// Return a stream with normally distributed arrivals.
    /// </summary>
    public static NumericValue NormalStream(NumericValue mean, NumericValue deviation)
    {
        // The deviation is passed on as given; any limit on negative or zero values belongs to
        // RandomNormalMap.
        double meanValue = ArrayOps.GetScalar<double>(ClosureFactory.ToConstant<double>(ToDouble(mean)));
        double deviationValue = ArrayOps.GetScalar<double>(ClosureFactory.ToConstant<double>(ToDouble(deviation)));
        return NumericValue.Wrap(
            Matrix.Of(
                Boxed<Stream<TransactionArrival>>.Of(
                    StreamExtraModule.RandomNormalMap(
                        meanValue,
                        deviationValue))));
    }

    /// <summary>
    /// Return a stream with exponentially distributed arrivals.
    /// </summary>
    public static NumericValue ExponentialStream(NumericValue mean)
    {
        // A single mean parameter is enough to define the exponential arrival stream.
        double meanValue = ArrayOps.GetScalar<double>(ClosureFactory.ToConstant<double>(ToDouble(mean)));
        return NumericValue.Wrap(
            Matrix.Of(
                Boxed<Stream<TransactionArrival>>.Of(StreamExtraModule.RandomExponentialMap(meanValue))));
    }

    /// <summary>
    /// Return a stream with Erlang distributed arrivals.
    /// </summary>
    public static NumericValue ErlangStream(NumericValue beta, NumericValue m)
    {
        // The two parameters are converted differently: beta becomes a double, while m goes
        // through ToInt and becomes an int, matching the signature of RandomErlangMap.
        double betaValue = ArrayOps.GetScalar<double>(ClosureFactory.ToConstant<double>(ToDouble(beta)));
        int mValue = ArrayOps.GetScalar<int>(ClosureFactory.ToConstant<int>(ToInt(m)));
        return NumericValue.Wrap(
            Matrix.Of(
                Boxed<Stream<TransactionArrival>>.Of(StreamExtraModule.RandomErlangMap(betaValue, mValue))));
    }

    /// <summary>
    /// Return a stream with Poisson distributed integer arrivals.
    /// </summary>
    public static NumericValue PoissonStream(NumericValue mean)
    {
        // Only the mean is read, as a double, before it is handed to RandomPoissonMap.
        double meanValue = ArrayOps.GetScalar<double>(ClosureFactory.ToConstant<double>(ToDouble(mean)));
        return NumericValue.Wrap(
            Matrix.Of(
                Boxed<Stream<TransactionArrival>>.Of(StreamExtraModule.RandomPoissonMap(meanValue))));
    }

    /// <summary>
    /// Return a stream with binomially distributed integer arrivals.
    /// </summary>
    public static NumericValue BinomialStream(NumericValue probability, NumericValue trials)
    {
        // The probability is read as a double and the trial count as an int. Neither range is
        // checked in this method.
        double probabilityValue = ArrayOps.GetScalar<double>(ClosureFactory.ToConstant<double>(ToDouble(probability)));
        int trialsValue = ArrayOps.GetScalar<int>(ClosureFactory.ToConstant<int>(ToInt(trials)));
        return NumericValue.Wrap(
            Matrix.Of(
                Boxed<Stream<TransactionArrival>>.Of(StreamExtraModule.RandomBinomialMap(probabilityValue, trialsValue))));
    }

    /// <summary>
    /// Create an empty signal.
    /// </summary>
    public static NumericValue EmptySignal() =>
        NumericValue.Wrap(
            AwaitSignal.Of(
                Boxed<Signal<TransactionArrival>>.Of(SignalModule.Empty<TransactionArrival>())));

    /// <summary>
    /// Merge two signals.
    /// </summary>
    public static NumericValue MergeSignal(NumericValue x, NumericValue x2)
    {
        // Both arguments are converted before merging, so a bad first argument fails in ToSignal
        // before the second one is examined.
        AwaitSignal first = ToSignal(x);
        AwaitSignal second = ToSignal(x2);
        return NumericValue.Wrap(SignalFunctions.Merge(first, second));
    }

    /// <summary>
    /// Return a signal of the arrivals with the given exponentially
    /// distributed time intervals.
    /// </summary>
    public static NumericValue ExponentialSignal(NumericValue x)
    {
        // Unlike the stream parameters, the mean here becomes a Dynamics<double> rather than a
        // constant double. FromDynamics therefore receives a time-varying computation instead of a
        // fixed number.
        Dynamics<double> mean = ArrayOps.GetScalar<Dynamics<double>>(ClosureFactory.ToDynamics<double>(ToDouble(x)));
        return NumericValue.Wrap(SignalFunctions.FromDynamics(mean));
    }

    /// <summary>
    /// Attaches a block chain to a block generator. The error raised names whichever argument is
    /// wrong.
    /// </summary>
    public static NumericValue RunGeneratorBlock(NumericValue x, NumericValue x2)
    {
        if (x is NumericValue.GeneratorBlockValue generator)
        {
            if (x2 is NumericValue.BlockUnitValue blocks)
            {
                return NumericValue.Wrap(GeneratorBlocks.Attach(generator.Item, blocks.Item));
            }

            // The generator was valid, so only the second argument is reported.
            throw new NumericException("Expected the second argument to be a block chain.");
        }

        // If x is not a generator but x2 is a valid chain, only the first argument is blamed. When
        // both are wrong, the combined message below is used instead.
        if (x2 is NumericValue.BlockUnitValue)
        {
            throw new NumericException("Expected the first argument to be a block generator.");
        }

        throw new NumericException("Expected the block generator and block chain.");
    }

    /// <summary>
    /// Builds a block generator from a stream value; any other variant throws.
    /// </summary>
    public static NumericValue GeneratorBlockByStream(NumericValue x) =>
        x is NumericValue.StreamValue streamExpr
            ? NumericValue.Wrap(GeneratorBlocks.FromStream(streamExpr.Item))
            : throw new NumericException("Expected the stream.");

    /// <summary>
    /// Builds a block generator from a signal value; any other variant throws.
    /// </summary>
    public static NumericValue GeneratorBlockBySignal(NumericValue x) =>
        x is NumericValue.SignalValue signalExpr
            ? NumericValue.Wrap(GeneratorBlocks.FromSignal(signalExpr.Item))
            : throw new NumericException("Expected the signal.");

    /// <summary>
    /// Turns a simulation that yields a NumericValue into a transfer block that ends in Unit.
    /// </summary>
    public static NumericValue TransferBlock(Simulation<NumericValue> computation)
    {
        // Two Map stages are chained over the computation. ConvertToWorkflowBlock first turns the
        // yielded value into a BlockSourceNode, then ExtractBlock takes its
        // Cell<Block<Transaction, Unit>>. Both steps apply to whatever the computation yields, not
        // to a value available in this method.
        Simulation<Cell<Block<Transaction, Unit>>> blockValue =
            SimulationModule.Map<BlockSourceNode, Cell<Block<Transaction, Unit>>>(
                ExtractBlock.Instance,
                SimulationModule.Map<NumericValue, BlockSourceNode>(
                    ConvertToWorkflowBlock.Instance,
                    computation));
        // The mapped simulation is wrapped by WrapSimulationBlock and exposed as a ProcessRef, the
        // same wrapper TerminateBlock uses for blocks that end in Unit.
        return NumericValue.Wrap(ProcessRef.Of(ClosureFactory.WrapSimulationBlock<Unit>(blockValue)));
    }

    /// <summary>
    /// Builds a block from a duration that may vary per transact.
    /// </summary>
    public static NumericValue AdvanceBlock(NumericValue duration)
    {
        // The duration becomes a block from a transact to a double, so it is evaluated for each
        // transact rather than fixed once.
        Block<Transaction, double> durations =
            ArrayOps.GetScalar<Block<Transaction, double>>(ClosureFactory.ToBlock<double>(ToDouble(duration)));
        TransactionBlock timeout = new TransactionBlock(new RunBlockProcess(durations));
        return NumericValue.Wrap(BlockNode.Of(Boxed<TransactionBlock>.Of(timeout)));
    }

    /// <summary>
    /// Same pattern as AdvanceBlock, but the priority is converted with ToInt into a block from a
    /// transact to an int, and it is wrapped by BlockRunHandler.
    /// </summary>
    public static NumericValue PriorityBlock(NumericValue priority)
    {
        Block<Transaction, int> priorities =
            ArrayOps.GetScalar<Block<Transaction, int>>(ClosureFactory.ToBlock<int>(ToInt(priority)));
        TransactionBlock timeout = new TransactionBlock(new BlockRunHandler(priorities));
        return NumericValue.Wrap(BlockNode.Of(Boxed<TransactionBlock>.Of(timeout)));
    }

    /// <summary>
    /// The attribute name stays a plain string, while the value becomes a block from a transact to
    /// a double; both are handed to NamedDelayBlockHandler.
    /// </summary>
    public static NumericValue AssignmentBlock(string name, NumericValue value)
    {
        Block<Transaction, double> values =
            ArrayOps.GetScalar<Block<Transaction, double>>(ClosureFactory.ToBlock<double>(ToDouble(value)));
        TransactionBlock timeout = new TransactionBlock(new NamedDelayBlockHandler(name, values));
        return NumericValue.Wrap(BlockNode.Of(Boxed<TransactionBlock>.Of(timeout)));
    }

    /// <summary>
    /// Unlike AssignmentBlock, the name arrives as a NumericValue and is converted to a
    /// BlockHandle. The value is passed to ProcSelector without conversion, so any check on its
    /// variant happens there.
    /// </summary>
    public static NumericValue AssignmentReferenceComputationBlock(NumericValue name, NumericValue value)
    {
        BlockHandle reference = ToBlockHandle(name);
        TransactionBlock timeout = new TransactionBlock(new ProcSelector(value, reference));
        return NumericValue.Wrap(BlockNode.Of(Boxed<TransactionBlock>.Of(timeout)));
    }

    /// <summary>
    /// Builds a reader for the named attribute, mapping a single transact to an
    /// Eventive&lt;double&gt;. It is boxed as a Cell&lt;double&gt; so the language can use it as a
    /// value.
    /// </summary>
    public static NumericValue TransactAttribute(string name)
    {
        FSharpFunc<Transaction, Eventive<double>> reader = new MapDoubleReader(name);
        return NumericValue.Wrap(
            Cell<double>.Of(Boxed<FSharpFunc<Transaction, Eventive<double>>>.Of(reader)));
    }

    /// <summary>
    /// Unlike TransactAttribute, the reader here takes a tuple of two transacts, and
    /// SecondTransactDoubleLookup reads the named attribute from that pair.
    /// </summary>
    public static NumericValue ThatAttribute(string name)
    {
        FSharpFunc<Tuple<Transaction, Transaction>, Eventive<double>> reader = new SecondTransactDoubleLookup(name);
        return NumericValue.Wrap(
            Cell<double>.Of(Boxed<FSharpFunc<Tuple<Transaction, Transaction>, Eventive<double>>>.Of(reader)));
    }
}
