using Microsoft.FSharp.Core;
using ModelTransact = Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>;

namespace QualetoInterop;

public static partial class Arithmetic
{
    #region Section storage uses the corrsponding data source.

    /// <summary>
    /// Translates a storage content block expression.
    /// </summary>
    /// <param name="expr">The source code expression to translate.</param>
    public static NumericValue
        StorageContentBlockExpression(NumericValue expr)
    {
        // Every block translation below follows this pattern. It resolves the expression to an
        // entity source, looks up the definition of the matching kind, and reduces it to a single
        // value with GetScalar. A block observes one entity, so an indexed entity expression is
        // not accepted here.
        var xss =
            ArrayOps.GetScalar(ModelFactory.GetStorageDefinition(
                   ToEntitySource(expr)));

        // The block is wrapped as a boxed function from the transaction to an Eventive
        // computation, so the value is read each time a transaction passes, at that moment of
        // simulated time. The Cell type must match the Eventive result type, here int.
        return
            NumericValue.Wrap(Cell<int>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<int>>>.Create(
                        StorageContent<ModelTransact>(xss))));
    }

    /// <summary>
    /// Translates a storage content stats block expression.
    /// </summary>
    /// <param name="expr">The source code expression to translate.</param>
    public static NumericValue
        StorageContentStatsBlockExpression(NumericValue expr)
    {
        var xss =
            ArrayOps.GetScalar(ModelFactory.GetStorageDefinition(
                   ToEntitySource(expr)));

        // Stats blocks return TimingStats, which are weighted by how long each value held. Their
        // Cell type must be TimingStats of int, not int, or consumers of the wrapped value would
        // see the wrong type.
        return
            NumericValue.Wrap(Cell<Simulation.Qualeto.TimingStats<int>>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<Simulation.Qualeto.TimingStats<int>>>>.Create(
                        StorageContentStats<ModelTransact>(xss))));
    }

    /// <summary>
    /// Translates a storage use count block expression.
    /// </summary>
    /// <param name="expr">The source code expression to translate.</param>
    public static NumericValue
        StorageUseCountBlockExpression(NumericValue expr)
    {
        var xss =
            ArrayOps.GetScalar(ModelFactory.GetStorageDefinition(
                   ToEntitySource(expr)));

        return
            NumericValue.Wrap(Cell<int>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<int>>>.Create(
                        StorageUseCount<ModelTransact>(xss))));
    }

    /// <summary>
    /// Translates a storage used content block expression.
    /// </summary>
    /// <param name="expr">The source code expression to translate.</param>
    public static NumericValue
        StorageUsedContentBlockExpression(NumericValue expr)
    {
        var xss =
            ArrayOps.GetScalar(ModelFactory.GetStorageDefinition(
                   ToEntitySource(expr)));

        return
            NumericValue.Wrap(Cell<int>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<int>>>.Create(
                        StorageUsedContent<ModelTransact>(xss))));
    }

    /// <summary>
    /// Translates a storage content utilisation block expression.
    /// </summary>
    /// <param name="expr">The source code expression to translate.</param>
    public static NumericValue
        StorageContentUtilisationBlockExpression(NumericValue expr)
    {
        var xss =
            ArrayOps.GetScalar(ModelFactory.GetStorageDefinition(
                   ToEntitySource(expr)));

        // Utilisation is carried as int here, the same as content, and not as a fraction.
        return
            NumericValue.Wrap(Cell<int>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<int>>>.Create(
                        StorageContentUtilisation<ModelTransact>(xss))));
    }

    /// <summary>
    /// Translates a storage content utilisation stats block expression.
    /// </summary>
    /// <param name="expr">The source code expression to translate.</param>
    public static NumericValue
        StorageContentUtilisationStatsBlockExpression(NumericValue expr)
    {
        var xss =
            ArrayOps.GetScalar(ModelFactory.GetStorageDefinition(
                   ToEntitySource(expr)));

        return
            NumericValue.Wrap(Cell<Simulation.Qualeto.TimingStats<int>>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<Simulation.Qualeto.TimingStats<int>>>>.Create(
                        StorageContentUtilisationStats<ModelTransact>(xss))));
    }

    /// <summary>
    /// Translates a storage queue length block expression.
    /// </summary>
    /// <param name="expr">The source code expression to translate.</param>
    public static NumericValue
        StorageQueueLengthBlockExpression(NumericValue expr)
    {
        var xss =
            ArrayOps.GetScalar(ModelFactory.GetStorageDefinition(
                   ToEntitySource(expr)));

        return
            NumericValue.Wrap(Cell<int>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<int>>>.Create(
                        StorageQueueLength<ModelTransact>(xss))));
    }

    /// <summary>
    /// Translates a storage queue length stats block expression.
    /// </summary>
    /// <param name="expr">The source code expression to translate.</param>
    public static NumericValue
        StorageQueueLengthStatsBlockExpression(NumericValue expr)
    {
        var xss =
            ArrayOps.GetScalar(ModelFactory.GetStorageDefinition(
                   ToEntitySource(expr)));

        return
            NumericValue.Wrap(Cell<Simulation.Qualeto.TimingStats<int>>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<Simulation.Qualeto.TimingStats<int>>>>.Create(
                        StorageQueueLengthStats<ModelTransact>(xss))));
    }

    /// <summary>
    /// Translates a storage total wait time block expression.
    /// </summary>
    /// <param name="expr">The source code expression to translate.</param>
    public static NumericValue
        StorageTotalWaitTimeBlockExpression(NumericValue expr)
    {
        var xss =
            ArrayOps.GetScalar(ModelFactory.GetStorageDefinition(
                   ToEntitySource(expr)));

        // Total wait time is a double of simulated time. The per-transaction wait time below is
        // instead a SamplingStats over the individual waits.
        return
            NumericValue.Wrap(Cell<double>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<double>>>.Create(
                        StorageTotalWaitTime<ModelTransact>(xss))));
    }

    /// <summary>
    /// Translates a storage wait time block expression.
    /// </summary>
    /// <param name="expr">The source code expression to translate.</param>
    public static NumericValue
        StorageWaitTimeBlockExpression(NumericValue expr)
    {
        var xss =
            ArrayOps.GetScalar(ModelFactory.GetStorageDefinition(
                   ToEntitySource(expr)));

        // SamplingStats here differs from the TimingStats used for content and queue length: each
        // wait counts once, whatever its duration.
        return
            NumericValue.Wrap(Cell<Simulation.Qualeto.SamplingStats<double>>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<Simulation.Qualeto.SamplingStats<double>>>>.Create(
                        StorageWaitTime<ModelTransact>(xss))));
    }

    /// <summary>
    /// Translates a storage average holding time block expression.
    /// </summary>
    /// <param name="expr">The source code expression to translate.</param>
    public static NumericValue
        StorageAverageHoldingTimeBlockExpression(NumericValue expr)
    {
        var xss =
            ArrayOps.GetScalar(ModelFactory.GetStorageDefinition(
                   ToEntitySource(expr)));

        // Average holding time is a single double, not a statistics object, so consumers get a
        // plain number.
        return
            NumericValue.Wrap(Cell<double>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<double>>>.Create(
                        StorageAverageHoldingTime<ModelTransact>(xss))));
    }

    #endregion Section storage uses the corrsponding data source.

    #region Section queue uses the corrsponding data source.

    /// <summary>
    /// Translates a queue content block expression.
    /// </summary>
    /// <param name="expr">The source code expression to translate.</param>
    public static NumericValue
        QueueContentBlockExpression(NumericValue expr)
    {
        // Queue blocks look up a queue definition. Passing a storage or other entity to these
        // translations fails in GetQueueDefinition, not here.
        var xss =
            ArrayOps.GetScalar(ModelFactory.GetQueueDefinition(
                   ToEntitySource(expr)));

        return
            NumericValue.Wrap(Cell<int>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<int>>>.Create(
                        QueueContent<ModelTransact>(xss))));
    }

    /// <summary>
    /// Translates a queue content stats block expression.
    /// </summary>
    /// <param name="expr">The source code expression to translate.</param>
    public static NumericValue
        QueueContentStatsBlockExpression(NumericValue expr)
    {
        var xss =
            ArrayOps.GetScalar(ModelFactory.GetQueueDefinition(
                   ToEntitySource(expr)));

        return
            NumericValue.Wrap(Cell<Simulation.Qualeto.TimingStats<int>>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<Simulation.Qualeto.TimingStats<int>>>>.Create(
                        QueueContentStats<ModelTransact>(xss))));
    }

    /// <summary>
    /// Translates a queue enqueue count block expression.
    /// </summary>
    /// <param name="expr">The source code expression to translate.</param>
    public static NumericValue
        QueueEnqueueCountBlockExpression(NumericValue expr)
    {
        var xss =
            ArrayOps.GetScalar(ModelFactory.GetQueueDefinition(
                   ToEntitySource(expr)));

        return
            NumericValue.Wrap(Cell<int>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<int>>>.Create(
                        QueueEnqueueCount<ModelTransact>(xss))));
    }

    /// <summary>
    /// Translates a queue zero entry enqueue count block expression.
    /// </summary>
    /// <param name="expr">The source code expression to translate.</param>
    public static NumericValue
        QueueZeroEntryEnqueueCountBlockExpression(NumericValue expr)
    {
        var xss =
            ArrayOps.GetScalar(ModelFactory.GetQueueDefinition(
                   ToEntitySource(expr)));

        // The zero-entry count is an int of enqueues that left without waiting. It is paired with
        // the non-zero-entry wait time below, which leaves those entries out of its statistics.
        return
            NumericValue.Wrap(Cell<int>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<int>>>.Create(
                        QueueZeroEntryEnqueueCount<ModelTransact>(xss))));
    }

    /// <summary>
    /// Translates a queue wait time block expression.
    /// </summary>
    /// <param name="expr">The source code expression to translate.</param>
    public static NumericValue
        QueueWaitTimeBlockExpression(NumericValue expr)
    {
        var xss =
            ArrayOps.GetScalar(ModelFactory.GetQueueDefinition(
                   ToEntitySource(expr)));

        return
            NumericValue.Wrap(Cell<Simulation.Qualeto.SamplingStats<double>>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<Simulation.Qualeto.SamplingStats<double>>>>.Create(
                        QueueWaitTime<ModelTransact>(xss))));
    }

    /// <summary>
    /// Translates a queue non zero entry wait time block expression.
    /// </summary>
    /// <param name="expr">The source code expression to translate.</param>
    public static NumericValue
        QueueNonZeroEntryWaitTimeBlockExpression(NumericValue expr)
    {
        var xss =
            ArrayOps.GetScalar(ModelFactory.GetQueueDefinition(
                   ToEntitySource(expr)));

        // Because zero-time entries are excluded, this can differ from the plain queue wait time
        // whenever some transactions pass without waiting.
        return
            NumericValue.Wrap(Cell<Simulation.Qualeto.SamplingStats<double>>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<Simulation.Qualeto.SamplingStats<double>>>>.Create(
                        QueueNonZeroEntryWaitTime<ModelTransact>(xss))));
    }

    #endregion Section queue uses the corrsponding data source.

    #region Section linkChain uses the corrsponding data source.

    /// <summary>
    /// Translates a link chain queue length block expression.
    /// </summary>
    /// <param name="expr">The source code expression to translate.</param>
    public static NumericValue
        LinkChainQueueLengthBlockExpression(NumericValue expr)
    {
        // Link chain blocks resolve through the link chain definition and reduce to one chain with
        // GetScalar, the same as storages and queues.
        var xss =
            ArrayOps.GetScalar(ModelFactory.GetLinkChainDefinition(
                   ToEntitySource(expr)));

        return
            NumericValue.Wrap(Cell<int>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<int>>>.Create(
                        LinkChainQueueLength<ModelTransact>(xss))));
    }

    /// <summary>
    /// Translates a link chain queue length stats block expression.
    /// </summary>
    /// <param name="expr">The source code expression to translate.</param>
    public static NumericValue
        LinkChainQueueLengthStatsBlockExpression(NumericValue expr)
    {
        var xss =
            ArrayOps.GetScalar(ModelFactory.GetLinkChainDefinition(
                   ToEntitySource(expr)));

        return
            NumericValue.Wrap(Cell<Simulation.Qualeto.TimingStats<int>>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<Simulation.Qualeto.TimingStats<int>>>>.Create(
                        LinkChainQueueLengthStats<ModelTransact>(xss))));
    }

    /// <summary>
    /// Translates a link chain total wait time block expression.
    /// </summary>
    /// <param name="expr">The source code expression to translate.</param>
    public static NumericValue
        LinkChainTotalWaitTimeBlockExpression(NumericValue expr)
    {
        var xss =
            ArrayOps.GetScalar(ModelFactory.GetLinkChainDefinition(
                   ToEntitySource(expr)));

        return
            NumericValue.Wrap(Cell<double>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<double>>>.Create(
                        LinkChainTotalWaitTime<ModelTransact>(xss))));
    }

    /// <summary>
    /// Translates a link chain wait time block expression.
    /// </summary>
    /// <param name="expr">The source code expression to translate.</param>
    public static NumericValue
        LinkChainWaitTimeBlockExpression(NumericValue expr)
    {
        var xss =
            ArrayOps.GetScalar(ModelFactory.GetLinkChainDefinition(
                   ToEntitySource(expr)));

        return
            NumericValue.Wrap(Cell<Simulation.Qualeto.SamplingStats<double>>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<Simulation.Qualeto.SamplingStats<double>>>>.Create(
                        LinkChainWaitTime<ModelTransact>(xss))));
    }

    /// <summary>
    /// Translates a link chain average residence time block expression.
    /// </summary>
    /// <param name="expr">The source code expression to translate.</param>
    public static NumericValue
        LinkChainAverageResidenceTimeBlockExpression(NumericValue expr)
    {
        var xss =
            ArrayOps.GetScalar(ModelFactory.GetLinkChainDefinition(
                   ToEntitySource(expr)));

        // Residence time is returned as a plain double average, not as sampling statistics.
        return
            NumericValue.Wrap(Cell<double>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<double>>>.Create(
                        LinkChainAverageResidenceTime<ModelTransact>(xss))));
    }

    #endregion Section linkChain uses the corrsponding data source.

    #region Section transactCounter uses the corrsponding data source.

    /// <summary>
    /// Translates a transact counter total count block expression.
    /// </summary>
    /// <param name="expr">The source code expression to translate.</param>
    public static NumericValue
        TransactCounterTotalCountBlockExpression(NumericValue expr)
    {
        // Transaction counter blocks resolve through the transaction counter definition. Total
        // count and count are both int, and rate is double.
        var xss =
            ArrayOps.GetScalar(ModelFactory.GetTransactCounterDefinition(
                   ToEntitySource(expr)));

        return
            NumericValue.Wrap(Cell<int>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<int>>>.Create(
                        TransactCounterTotalCount<ModelTransact>(xss))));
    }

    /// <summary>
    /// Translates a transact counter count block expression.
    /// </summary>
    /// <param name="expr">The source code expression to translate.</param>
    public static NumericValue
        TransactCounterCountBlockExpression(NumericValue expr)
    {
        var xss =
            ArrayOps.GetScalar(ModelFactory.GetTransactCounterDefinition(
                   ToEntitySource(expr)));

        return
            NumericValue.Wrap(Cell<int>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<int>>>.Create(
                        TransactCounterCount<ModelTransact>(xss))));
    }

    /// <summary>
    /// Translates a transact counter rate block expression.
    /// </summary>
    /// <param name="expr">The source code expression to translate.</param>
    public static NumericValue
        TransactCounterRateBlockExpression(NumericValue expr)
    {
        var xss =
            ArrayOps.GetScalar(ModelFactory.GetTransactCounterDefinition(
                   ToEntitySource(expr)));

        // The rate is a double per unit of simulated time. Its Cell type must stay double, while
        // the count blocks above use int.
        return
            NumericValue.Wrap(Cell<double>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<double>>>.Create(
                        TransactCounterRate<ModelTransact>(xss))));
    }

    #endregion Section transactCounter uses the corrsponding data source.

    #region Section referenceComputation uses the corrsponding data source.

    /// <summary>
    /// Translates the expression corresponding to the captured reference
    /// to the value that holds the initial value of that reference.
    /// </summary>
    /// <param name="expr">The source code expression to translate.</param>
    public static NumericValue
        ReferenceComputationInitialValue(NumericValue expr)
    {
        // Each reference kind keeps its own BlockHandle case, and the cast in each case depends
        // on that tag. Tags 6 to 11 are the Ref cases, and any other tag is rejected as not being
        // a reference.
        var x =
            ToEntitySource(expr);

        // Tags 6 to 11 must stay in step with the BlockHandle union. Adding a Ref case there
        // needs a new branch here and in ReferenceComputationValueBlockExpression, or that kind
        // falls through to the DefinitionError.
        switch (x.Tag)
        {
            case 6:
                {
                    var xir = (BlockHandle.IntRefCell)x;
                    var ia = xir.Item;
                    // Unlike the block translations, the whole reference array is mapped and not
                    // reduced to a scalar, so an indexed reference yields an indexed result of
                    // initial values of the same shape.
                    return NumericValue.Wrap(Cell<int>.Create(ArrayOps.MapArray<Simulation.Qualeto.Ref<int>, int>(IntRefInitialValue.Instance,
                                ia)));
                }
            case 7:
                {
                    var xir = (BlockHandle.DoubleRefCell)x;
                    var ia = xir.Item;
                    return NumericValue.Wrap(Cell<double>.Create(ArrayOps.MapArray<Simulation.Qualeto.Ref<double>, double>(DoubleRefInitialValue.Instance,
                                ia)));
                }
            case 8:
                {
                    var xir = (BlockHandle.IntSamplingStatsRefComputation)x;
                    var ia = xir.Item;
                    // The result element type follows the reference type exactly. A sampling-stats
                    // reference over int gives SamplingStats of int, and nothing is converted
                    // between int and double.
                    return NumericValue.Wrap(Cell<Simulation.Qualeto.SamplingStats<int>>.Create(ArrayOps.MapArray<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<int>>, Simulation.Qualeto.SamplingStats<int>>(IntSamplingStatsRefInitialValue.Instance,
                                ia)));
                }
            case 9:
                {
                    var xir = (BlockHandle.DoubleSamplingStatsRefComputation)x;
                    var ia = xir.Item;
                    return NumericValue.Wrap(Cell<Simulation.Qualeto.SamplingStats<double>>.Create(ArrayOps.MapArray<Simulation.Qualeto.Ref<Simulation.Qualeto.SamplingStats<double>>, Simulation.Qualeto.SamplingStats<double>>(DoubleSamplingStatsRefInitialValue.Instance,
                                ia)));
                }
            case 10:
                {
                    var xir = (BlockHandle.IntTimingStatsRefComputation)x;
                    var ia = xir.Item;
                    return NumericValue.Wrap(Cell<Simulation.Qualeto.TimingStats<int>>.Create(ArrayOps.MapArray<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<int>>, Simulation.Qualeto.TimingStats<int>>(IntTimingStatsRefInitialValue.Instance,
                                ia)));
                }
            case 11:
                {
                    var xir = (BlockHandle.DoubleTimingStatsRefComputation)x;
                    var ia = xir.Item;
                    return NumericValue.Wrap(Cell<Simulation.Qualeto.TimingStats<double>>.Create(ArrayOps.MapArray<Simulation.Qualeto.Ref<Simulation.Qualeto.TimingStats<double>>, Simulation.Qualeto.TimingStats<double>>(DoubleTimingStatsRefInitialValue.Instance,
                                ia)));
                }
            default:
                {
                    // A non-reference entity, such as a storage or queue, reaches this branch and
                    // stops translation with a definition error instead of an invalid cast.
                    throw new DefinitionError("Expected the Ref<_> entity");
                }
        }
    }

    /// <summary>
    /// Translates the expression corresponding to the captured reference
    /// to the block expression that reads the current value of that reference.
    /// </summary>
    /// <param name="expr">The source code expression to translate.</param>
    public static NumericValue
        ReferenceComputationValueBlockExpression(NumericValue expr)
    {
        // This is the same tag dispatch as ReferenceComputationInitialValue, but it builds a
        // per-transaction block that reads the reference when a transaction passes, not when the
        // model is built.
        var x =
            ToEntitySource(expr);

        switch (x.Tag)
        {
            case 6:
                {
                    var xir = (BlockHandle.IntRefCell)x;
                    var ia = xir.Item;
                    // GetScalar requires the reference to be a single value. Unlike the
                    // initial-value case, an indexed reference is not mapped element by element
                    // here.
                    return
                        NumericValue.Wrap(Cell<int>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<int>>>.Create(
                            ReadReference<ModelTransact>(ArrayOps.GetScalar(ia)))));
                }
            case 7:
                {
                    var xir = (BlockHandle.DoubleRefCell)x;
                    var ia = xir.Item;
                    return
                        NumericValue.Wrap(Cell<double>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<double>>>.Create(
                            ReadReference<ModelTransact>(ArrayOps.GetScalar(ia)))));
                }
            case 8:
                {
                    var xir = (BlockHandle.IntSamplingStatsRefComputation)x;
                    var ia = xir.Item;
                    return
                        NumericValue.Wrap(Cell<Simulation.Qualeto.SamplingStats<int>>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<Simulation.Qualeto.SamplingStats<int>>>>.Create(
                            ReadReference<ModelTransact>(ArrayOps.GetScalar(ia)))));
                }
            case 9:
                {
                    var xir = (BlockHandle.DoubleSamplingStatsRefComputation)x;
                    var ia = xir.Item;
                    return
                        NumericValue.Wrap(Cell<Simulation.Qualeto.SamplingStats<double>>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<Simulation.Qualeto.SamplingStats<double>>>>.Create(
                            ReadReference<ModelTransact>(ArrayOps.GetScalar(ia)))));
                }
            case 10:
                {
                    var xir = (BlockHandle.IntTimingStatsRefComputation)x;
                    var ia = xir.Item;
                    return
                        NumericValue.Wrap(Cell<Simulation.Qualeto.TimingStats<int>>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<Simulation.Qualeto.TimingStats<int>>>>.Create(
                            ReadReference<ModelTransact>(ArrayOps.GetScalar(ia)))));
                }
            case 11:
                {
                    var xir = (BlockHandle.DoubleTimingStatsRefComputation)x;
                    var ia = xir.Item;
                    return
                        NumericValue.Wrap(Cell<Simulation.Qualeto.TimingStats<double>>.Create(Boxed<FSharpFunc<ModelTransact, Simulation.Qualeto.Eventive<Simulation.Qualeto.TimingStats<double>>>>.Create(
                            ReadReference<ModelTransact>(ArrayOps.GetScalar(ia)))));
                }
            default:
                {
                    // The message matches the one in ReferenceComputationInitialValue, so both
                    // entry points report a non-reference argument the same way.
                    throw new DefinitionError("Expected the Ref<_> entity");
                }
        }
    }

    #endregion Section referenceComputation uses the corrsponding data source.
}
