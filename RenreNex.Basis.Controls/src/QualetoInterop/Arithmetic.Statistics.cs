/*
 * Exposes statistics of facilities, storages, queues, link chains and transact counters to
 * expressions, with three members per measure. A generic query method wraps the entity in a
 * closure from T to an Eventive of the measure. A run method builds the same closure class with T
 * fixed to Unit, applies it to its unit argument, passes the eventive through VarModule.Tabulate
 * and then EventiveModule.RunInStartTime, and hands that to a class picked for the measure's type
 * to get a Simulation<NumericValue>. A public DynamicsExpression method starts from a
 * NumericValue: it turns it into a block handle, looks up the matching definition in ModelFactory,
 * reduces it with ArrayOps.GetScalar and gives it to a runner class.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop
{
    public static partial class Arithmetic
    {
        /// <summary>
        /// Callers have to name T explicitly, as in GetFacilityInterrupted&lt;Unit&gt;(facility),
        /// because T appears only in the return type and C# cannot infer it from the facility
        /// argument. The closure keeps the facility itself and answers with an
        /// Eventive&lt;bool&gt;, not yet a NumericValue.
        /// </summary>
        internal static FSharpFunc<T, Eventive<bool>> GetFacilityInterrupted<T>(Facility<FSharpMap<string, object>> entity) => new FacilityInterruptedQuery<T>(entity);

        /// <summary>
        /// The chain is built from the inside out. The query is applied to unit right here, so the
        /// Eventive&lt;bool&gt; already exists when this method returns. Tabulate and then
        /// RunInStartTime wrap it in that order, and BoolDynamicsBinder receives the result. The
        /// unit parameter serves only as the argument of that Invoke.
        /// </summary>
        internal static Simulation<NumericValue> FacilityIsInterrupted(Facility<FSharpMap<string, object>> entity, Unit unit) =>
            new Simulation<NumericValue>(new BoolDynamicsBinder(EventiveModule.RunInStartTime(VarModule.Tabulate(new FacilityInterruptedQuery<Unit>(entity).Invoke(unit)))));

        /// <summary>
        /// C# evaluates the argument chain when this method is called, so ToBlockHandle,
        /// GetFacilityDefinition and ArrayOps.GetScalar run once while the expression is being
        /// built, not in each run. Anything they throw leaves this method. FacilityRunner gets only
        /// the scalar definition.
        /// </summary>
        public static Simulation<NumericValue> FacilityInterruptedDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new FacilityRunner(ArrayOps.GetScalar(ModelFactory.GetFacilityDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// Same shape as GetFacilityInterrupted, but the closure yields an int count, so its run
        /// member needs an int-typed binder instead of the bool one.
        /// </summary>
        internal static FSharpFunc<T, Eventive<int>> GetFacilityCount<T>(Facility<FSharpMap<string, object>> entity) => new FacilityCountQuery<T>(entity);

        /// <summary>
        /// Differs from FacilityIsInterrupted only in the query class and in IntDynamicsBinder,
        /// which receives the tabulated int eventive.
        /// </summary>
        internal static Simulation<NumericValue> FacilityCount(Facility<FSharpMap<string, object>> entity, Unit unit) =>
            new Simulation<NumericValue>(new IntDynamicsBinder(EventiveModule.RunInStartTime(VarModule.Tabulate(new FacilityCountQuery<Unit>(entity).Invoke(unit)))));

        /// <summary>
        /// The lookup through ToBlockHandle, GetFacilityDefinition and GetScalar matches that of
        /// FacilityInterruptedDynamicsExpression exactly. The runner class, here FacilityRunnerAlt,
        /// is the only thing that differs between these facility expressions.
        /// </summary>
        public static Simulation<NumericValue> FacilityCountDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new FacilityRunnerAlt(ArrayOps.GetScalar(ModelFactory.GetFacilityDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// Unlike the plain count, the eventive carries TimingStats&lt;int&gt;, a whole summary of
        /// the value over time. Its run member therefore pairs it with a timing-stats binder rather
        /// than an int one.
        /// </summary>
        internal static FSharpFunc<T, Eventive<TimingStats<int>>> GetFacilityCountStats<T>(Facility<FSharpMap<string, object>> entity) => new FacilityCountStatsQuery<T>(entity);

        /// <summary>
        /// TimingStatsDynamicsBinder takes the tabulated TimingStats&lt;int&gt;. When adding a
        /// measure, the binder has to be chosen by the eventive's result type, as is done here.
        /// </summary>
        internal static Simulation<NumericValue> FacilityCountStats(Facility<FSharpMap<string, object>> entity, Unit unit) =>
            new Simulation<NumericValue>(new TimingStatsDynamicsBinder(EventiveModule.RunInStartTime(VarModule.Tabulate(new FacilityCountStatsQuery<Unit>(entity).Invoke(unit)))));

        /// <summary>
        /// The public counterpart of FacilityCountStats. It resolves the facility from the handle
        /// in the same way and leaves the choice of measure to FacilityRunnerB.
        /// </summary>
        public static Simulation<NumericValue> FacilityCountStatsDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new FacilityRunnerB(ArrayOps.GetScalar(ModelFactory.GetFacilityDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// Returns the capture count as an Eventive&lt;int&gt;. The closure class differs from
        /// FacilityCountQuery, so the two ints come from separate queries.
        /// </summary>
        internal static FSharpFunc<T, Eventive<int>> GetFacilityCaptureCount<T>(Facility<FSharpMap<string, object>> entity) => new FacilityCaptureCountQuery<T>(entity);

        /// <summary>
        /// Uses IntDynamicsBinderB, a different class from the IntDynamicsBinder of FacilityCount,
        /// though both receive an int-typed tabulated eventive.
        /// </summary>
        internal static Simulation<NumericValue> FacilityCaptureCount(Facility<FSharpMap<string, object>> entity, Unit unit) =>
            new Simulation<NumericValue>(new IntDynamicsBinderB(EventiveModule.RunInStartTime(VarModule.Tabulate(new FacilityCaptureCountQuery<Unit>(entity).Invoke(unit)))));

        public static Simulation<NumericValue> FacilityCaptureCountDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new FacilityRunnerC(ArrayOps.GetScalar(ModelFactory.GetFacilityDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// Another int measure of the same facility, read through FacilityUtilisationCountQuery.
        /// </summary>
        internal static FSharpFunc<T, Eventive<int>> GetFacilityUtilisationCount<T>(Facility<FSharpMap<string, object>> entity) => new FacilityUtilisationCountQuery<T>(entity);

        /// <summary>
        /// Same pipeline as FacilityCaptureCount, with IntDynamicsBinderC at the outside.
        /// </summary>
        internal static Simulation<NumericValue> FacilityUtilisationCount(Facility<FSharpMap<string, object>> entity, Unit unit) =>
            new Simulation<NumericValue>(new IntDynamicsBinderC(EventiveModule.RunInStartTime(VarModule.Tabulate(new FacilityUtilisationCountQuery<Unit>(entity).Invoke(unit)))));

        public static Simulation<NumericValue> FacilityUtilisationCountDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new FacilityRunnerD(ArrayOps.GetScalar(ModelFactory.GetFacilityDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// The stats form of the utilisation count. The method says UtilisationCountStats while the
        /// closure class is FacilityUtilisationStatsQuery, and both refer to the same
        /// TimingStats&lt;int&gt; measure.
        /// </summary>
        internal static FSharpFunc<T, Eventive<TimingStats<int>>> GetFacilityUtilisationCountStats<T>(Facility<FSharpMap<string, object>> entity) => new FacilityUtilisationStatsQuery<T>(entity);

        /// <summary>
        /// Pairs the TimingStats&lt;int&gt; eventive with TimingStatsDynamicsBinderB, a separate
        /// class from the binder used by FacilityCountStats.
        /// </summary>
        internal static Simulation<NumericValue> FacilityUtilisationCountStats(Facility<FSharpMap<string, object>> entity, Unit unit) =>
            new Simulation<NumericValue>(new TimingStatsDynamicsBinderB(EventiveModule.RunInStartTime(VarModule.Tabulate(new FacilityUtilisationStatsQuery<Unit>(entity).Invoke(unit)))));

        public static Simulation<NumericValue> FacilityUtilisationCountStatsDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new FacilityRunnerE(ArrayOps.GetScalar(ModelFactory.GetFacilityDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// Yields the facility's queue count as an int. From here on the run members of facilities
        /// end in Run instead of using the bare measure name.
        /// </summary>
        internal static FSharpFunc<T, Eventive<int>> GetFacilityQueueCount<T>(Facility<FSharpMap<string, object>> entity) => new FacilityQueueCountQuery<T>(entity);

        /// <summary>
        /// The tabulated int eventive goes to IntDynamicsRunSimulation. The shape is unchanged and
        /// only the outer class name follows a different pattern.
        /// </summary>
        internal static Simulation<NumericValue> FacilityQueueCountRun(Facility<FSharpMap<string, object>> entity, Unit unit) =>
            new Simulation<NumericValue>(new IntDynamicsRunSimulation(EventiveModule.RunInStartTime(VarModule.Tabulate(new FacilityQueueCountQuery<Unit>(entity).Invoke(unit)))));

        /// <summary>
        /// The public name says QueueLength while the query and run members say QueueCount. It is
        /// still their counterpart, built from the facility definition and FacilityHolder.
        /// </summary>
        public static Simulation<NumericValue> FacilityQueueLengthDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new FacilityHolder(ArrayOps.GetScalar(ModelFactory.GetFacilityDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// The queue count as TimingStats&lt;int&gt;. The closure class here is called a Function
        /// rather than a Query, with the same role as the other closures.
        /// </summary>
        internal static FSharpFunc<T, Eventive<TimingStats<int>>> GetFacilityQueueCountStats<T>(Facility<FSharpMap<string, object>> entity) => new FacilityQueueCountStatsFunction<T>(entity);

        /// <summary>
        /// TimingStatsDynamicsSimulation receives the tabulated TimingStats&lt;int&gt; eventive of
        /// the queue count.
        /// </summary>
        internal static Simulation<NumericValue> FacilityQueueCountStatsRun(Facility<FSharpMap<string, object>> entity, Unit unit) =>
            new Simulation<NumericValue>(new TimingStatsDynamicsSimulation(EventiveModule.RunInStartTime(VarModule.Tabulate(new FacilityQueueCountStatsFunction<Unit>(entity).Invoke(unit)))));

        /// <summary>
        /// Public counterpart of FacilityQueueCountStatsRun. It resolves the facility once when the
        /// expression is built and passes it to FacilityBlockSimulation.
        /// </summary>
        public static Simulation<NumericValue> FacilityQueueLengthStatsDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new FacilityBlockSimulation(ArrayOps.GetScalar(ModelFactory.GetFacilityDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// A single double total of wait time, as opposed to GetFacilityWaitTime, which returns a
        /// SamplingStats&lt;double&gt; summary.
        /// </summary>
        internal static FSharpFunc<T, Eventive<double>> GetFacilityTotalWaitTime<T>(Facility<FSharpMap<string, object>> entity) => new FacilityTotalWaitTimeFunction<T>(entity);

        /// <summary>
        /// Same pipeline, with DoubleDynamicsRunSimulation for the double-typed eventive.
        /// </summary>
        internal static Simulation<NumericValue> FacilityTotalWaitTimeRun(Facility<FSharpMap<string, object>> entity, Unit unit) =>
            new Simulation<NumericValue>(new DoubleDynamicsRunSimulation(EventiveModule.RunInStartTime(VarModule.Tabulate(new FacilityTotalWaitTimeFunction<Unit>(entity).Invoke(unit)))));

        public static Simulation<NumericValue> FacilityTotalWaitTimeDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new FacilityWaitSimulation(ArrayOps.GetScalar(ModelFactory.GetFacilityDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// Despite the name without Stats, the result is SamplingStats&lt;double&gt;, a sample
        /// summary of wait times. The single total is in GetFacilityTotalWaitTime.
        /// </summary>
        internal static FSharpFunc<T, Eventive<SamplingStats<double>>> GetFacilityWaitTime<T>(Facility<FSharpMap<string, object>> entity) => new FacilityWaitTimeStatsFunction<T>(entity);

        /// <summary>
        /// SamplingStatsDynamicsSimulation receives the tabulated SamplingStats&lt;double&gt;
        /// eventive.
        /// </summary>
        internal static Simulation<NumericValue> FacilityWaitTimeRun(Facility<FSharpMap<string, object>> entity, Unit unit) =>
            new Simulation<NumericValue>(new SamplingStatsDynamicsSimulation(EventiveModule.RunInStartTime(VarModule.Tabulate(new FacilityWaitTimeStatsFunction<Unit>(entity).Invoke(unit)))));

        public static Simulation<NumericValue> FacilityWaitTimeDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new FacilityServiceSimulation(ArrayOps.GetScalar(ModelFactory.GetFacilityDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// Holding time as a single double total. The sampled summary is in GetFacilityHoldingTime.
        /// </summary>
        internal static FSharpFunc<T, Eventive<double>> GetFacilityTotalHoldingTime<T>(Facility<FSharpMap<string, object>> entity) => new FacilityTotalHoldingTimeFunction<T>(entity);

        /// <summary>
        /// DoubleDynamicsSimulation, not the DoubleDynamicsRunSimulation of the wait total, wraps
        /// this double eventive.
        /// </summary>
        internal static Simulation<NumericValue> FacilityTotalHoldingTimeRun(Facility<FSharpMap<string, object>> entity, Unit unit) =>
            new Simulation<NumericValue>(new DoubleDynamicsSimulation(EventiveModule.RunInStartTime(VarModule.Tabulate(new FacilityTotalHoldingTimeFunction<Unit>(entity).Invoke(unit)))));

        public static Simulation<NumericValue> FacilityTotalHoldingTimeDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new FacilityHoldingSimulation(ArrayOps.GetScalar(ModelFactory.GetFacilityDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// Holding time as SamplingStats&lt;double&gt;. It mirrors GetFacilityWaitTime with a
        /// different closure class.
        /// </summary>
        internal static FSharpFunc<T, Eventive<SamplingStats<double>>> GetFacilityHoldingTime<T>(Facility<FSharpMap<string, object>> entity) => new FacilityHoldingTimeFunction<T>(entity);

        /// <summary>
        /// Wraps the sampled holding times with SamplingStatsRunSimulation.
        /// </summary>
        internal static Simulation<NumericValue> FacilityHoldingTimeRun(Facility<FSharpMap<string, object>> entity, Unit unit) =>
            new Simulation<NumericValue>(new SamplingStatsRunSimulation(EventiveModule.RunInStartTime(VarModule.Tabulate(new FacilityHoldingTimeFunction<Unit>(entity).Invoke(unit)))));

        /// <summary>
        /// The last facility expression. Like the others, it turns the handle into one facility
        /// definition and defers to its runner, FacilityFeedSimulation.
        /// </summary>
        public static Simulation<NumericValue> FacilityHoldingTimeDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new FacilityFeedSimulation(ArrayOps.GetScalar(ModelFactory.GetFacilityDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// Storage takes no type argument, unlike Facility&lt;FSharpMap&lt;string, object&gt;&gt;.
        /// The storage query methods drop the Get prefix, so only the Run or Value suffix of the
        /// second member tells the query and the simulation apart.
        /// </summary>
        internal static FSharpFunc<T, Eventive<int>> StorageContent<T>(Storage entity) => new StorageContentFunction<T>(entity);

        /// <summary>
        /// Applies StorageContentFunction with T fixed to Unit, then tabulates and runs in start
        /// time as for facilities. IntDynamicsSimulation receives the int result.
        /// </summary>
        internal static Simulation<NumericValue> StorageContentRun(Storage entity, Unit unit) =>
            new Simulation<NumericValue>(new IntDynamicsSimulation(EventiveModule.RunInStartTime(VarModule.Tabulate(new StorageContentFunction<Unit>(entity).Invoke(unit)))));

        /// <summary>
        /// Looks the handle up with GetStorageDefinition, so the handle has to refer to a storage.
        /// Facility expressions use GetFacilityDefinition for their handles.
        /// </summary>
        public static Simulation<NumericValue> StorageContentDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new StorageSimulation(ArrayOps.GetScalar(ModelFactory.GetStorageDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// The storage content as TimingStats&lt;int&gt;, the summary form of StorageContent.
        /// </summary>
        internal static FSharpFunc<T, Eventive<TimingStats<int>>> StorageContentStats<T>(Storage entity) => new StorageContentStatsFunction<T>(entity);

        /// <summary>
        /// TimingStatsRunSimulation receives the storage's content summary.
        /// </summary>
        internal static Simulation<NumericValue> StorageContentStatsRun(Storage entity, Unit unit) =>
            new Simulation<NumericValue>(new TimingStatsRunSimulation(EventiveModule.RunInStartTime(VarModule.Tabulate(new StorageContentStatsFunction<Unit>(entity).Invoke(unit)))));

        /// <summary>
        /// Public counterpart of StorageContentStatsRun, built on StorageStartSimulation.
        /// </summary>
        public static Simulation<NumericValue> StorageContentStatsDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new StorageStartSimulation(ArrayOps.GetScalar(ModelFactory.GetStorageDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// An int count of storage uses, read through StorageUseCountFunction.
        /// </summary>
        internal static FSharpFunc<T, Eventive<int>> StorageUseCount<T>(Storage entity) => new StorageUseCountFunction<T>(entity);

        /// <summary>
        /// IntDynamicsCountSimulation wraps the tabulated use count.
        /// </summary>
        internal static Simulation<NumericValue> StorageUseCountRun(Storage entity, Unit unit) =>
            new Simulation<NumericValue>(new IntDynamicsCountSimulation(EventiveModule.RunInStartTime(VarModule.Tabulate(new StorageUseCountFunction<Unit>(entity).Invoke(unit)))));

        /// <summary>
        /// Resolves the storage once when the expression is built and passes it to
        /// StorageReleaseSimulation.
        /// </summary>
        public static Simulation<NumericValue> StorageUseCountDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new StorageReleaseSimulation(ArrayOps.GetScalar(ModelFactory.GetStorageDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// The used content, an int measure kept apart from StorageContent by its own closure
        /// class.
        /// </summary>
        internal static FSharpFunc<T, Eventive<int>> StorageUsedContent<T>(Storage entity) => new StorageUsedContentFunction<T>(entity);

        /// <summary>
        /// IntDynamicSimulation, without the s after Dynamic, is a different class from the
        /// IntDynamicsSimulation used by StorageContentRun.
        /// </summary>
        internal static Simulation<NumericValue> StorageUsedContentRun(Storage entity, Unit unit) =>
            new Simulation<NumericValue>(new IntDynamicSimulation(EventiveModule.RunInStartTime(VarModule.Tabulate(new StorageUsedContentFunction<Unit>(entity).Invoke(unit)))));

        /// <summary>
        /// Pairs the used content with StorageRequestSimulation through the same storage lookup.
        /// </summary>
        public static Simulation<NumericValue> StorageUsedContentDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new StorageRequestSimulation(ArrayOps.GetScalar(ModelFactory.GetStorageDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// Content utilisation is read as an int, not a double, through
        /// StorageContentUtilisationEvent.
        /// </summary>
        internal static FSharpFunc<T, Eventive<int>> StorageContentUtilisation<T>(Storage entity) => new StorageContentUtilisationEvent<T>(entity);

        /// <summary>
        /// From here on the storage run members end in Value. The pipeline inside is unchanged.
        /// </summary>
        internal static Simulation<NumericValue> StorageContentUtilisationValue(Storage entity, Unit unit) =>
            new Simulation<NumericValue>(new IntDynamicSimulationBinder(EventiveModule.RunInStartTime(VarModule.Tabulate(new StorageContentUtilisationEvent<Unit>(entity).Invoke(unit)))));

        public static Simulation<NumericValue> StorageContentUtilisationDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new StorageRunnerFirst(ArrayOps.GetScalar(ModelFactory.GetStorageDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// The utilisation summary as TimingStats&lt;int&gt;. The method names it
        /// ContentUtilisationStats, while its closure class is StorageContentStatsEvent.
        /// </summary>
        internal static FSharpFunc<T, Eventive<TimingStats<int>>> StorageContentUtilisationStats<T>(Storage entity) => new StorageContentStatsEvent<T>(entity);

        /// <summary>
        /// TimingStatsDynamicBinder receives the utilisation summary.
        /// </summary>
        internal static Simulation<NumericValue> StorageContentUtilisationStatsValue(Storage entity, Unit unit) =>
            new Simulation<NumericValue>(new TimingStatsDynamicBinder(EventiveModule.RunInStartTime(VarModule.Tabulate(new StorageContentStatsEvent<Unit>(entity).Invoke(unit)))));

        public static Simulation<NumericValue> StorageContentUtilisationStatsDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new StorageRunnerSecond(ArrayOps.GetScalar(ModelFactory.GetStorageDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// The method says QueueLength while the closure class says QueueCount. The result is an
        /// int.
        /// </summary>
        internal static FSharpFunc<T, Eventive<int>> StorageQueueLength<T>(Storage entity) => new StorageQueueCountEvent<T>(entity);

        /// <summary>
        /// IntDynamicBinderE wraps the storage queue count.
        /// </summary>
        internal static Simulation<NumericValue> StorageQueueCountValue(Storage entity, Unit unit) =>
            new Simulation<NumericValue>(new IntDynamicBinderE(EventiveModule.RunInStartTime(VarModule.Tabulate(new StorageQueueCountEvent<Unit>(entity).Invoke(unit)))));

        /// <summary>
        /// Public counterpart of StorageQueueCountValue, built on StorageRunnerThird.
        /// </summary>
        public static Simulation<NumericValue> StorageQueueLengthDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new StorageRunnerThird(ArrayOps.GetScalar(ModelFactory.GetStorageDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// Storage queue length as TimingStats&lt;int&gt;.
        /// </summary>
        internal static FSharpFunc<T, Eventive<TimingStats<int>>> StorageQueueLengthStats<T>(Storage entity) => new StorageQueueCountStatsEvent<T>(entity);

        /// <summary>
        /// Pairs the TimingStats&lt;int&gt; eventive with TimingStatsDynamicBinderSecond.
        /// </summary>
        internal static Simulation<NumericValue> StorageQueueCountStatsValue(Storage entity, Unit unit) =>
            new Simulation<NumericValue>(new TimingStatsDynamicBinderSecond(EventiveModule.RunInStartTime(VarModule.Tabulate(new StorageQueueCountStatsEvent<Unit>(entity).Invoke(unit)))));

        public static Simulation<NumericValue> StorageQueueLengthStatsDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new StorageRunnerFourth(ArrayOps.GetScalar(ModelFactory.GetStorageDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// Total wait time of the storage as a single double.
        /// </summary>
        internal static FSharpFunc<T, Eventive<double>> StorageTotalWaitTime<T>(Storage entity) => new StorageTotalWaitEvent<T>(entity);

        /// <summary>
        /// DoubleDynamicBinder receives the double total.
        /// </summary>
        internal static Simulation<NumericValue> StorageTotalWaitTimeValue(Storage entity, Unit unit) =>
            new Simulation<NumericValue>(new DoubleDynamicBinder(EventiveModule.RunInStartTime(VarModule.Tabulate(new StorageTotalWaitEvent<Unit>(entity).Invoke(unit)))));

        public static Simulation<NumericValue> StorageTotalWaitTimeDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new StorageRunnerFifth(ArrayOps.GetScalar(ModelFactory.GetStorageDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// Storage wait times as SamplingStats&lt;double&gt;, the sampled counterpart of
        /// StorageTotalWaitTime.
        /// </summary>
        internal static FSharpFunc<T, Eventive<SamplingStats<double>>> StorageWaitTime<T>(Storage entity) => new StorageWaitTimeEvent<T>(entity);

        /// <summary>
        /// SamplingStatsDynamicBinder wraps the sampled wait times.
        /// </summary>
        internal static Simulation<NumericValue> StorageWaitTimeValue(Storage entity, Unit unit) =>
            new Simulation<NumericValue>(new SamplingStatsDynamicBinder(EventiveModule.RunInStartTime(VarModule.Tabulate(new StorageWaitTimeEvent<Unit>(entity).Invoke(unit)))));

        public static Simulation<NumericValue> StorageWaitTimeDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new StorageRunnerSixth(ArrayOps.GetScalar(ModelFactory.GetStorageDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// An average, not a total, of holding time, delivered as a double.
        /// </summary>
        internal static FSharpFunc<T, Eventive<double>> StorageAverageHoldingTime<T>(Storage entity) => new StorageAverageHoldingEvent<T>(entity);

        /// <summary>
        /// DoubleDynamicBinderSecond receives the average holding time.
        /// </summary>
        internal static Simulation<NumericValue> StorageAverageHoldingTimeValue(Storage entity, Unit unit) =>
            new Simulation<NumericValue>(new DoubleDynamicBinderSecond(EventiveModule.RunInStartTime(VarModule.Tabulate(new StorageAverageHoldingEvent<Unit>(entity).Invoke(unit)))));

        /// <summary>
        /// The last storage expression, passing the resolved storage to StorageRunnerSeventh.
        /// </summary>
        public static Simulation<NumericValue> StorageAverageHoldingTimeDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new StorageRunnerSeventh(ArrayOps.GetScalar(ModelFactory.GetStorageDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// Queue, like Storage, takes no type argument. These members read the queue's own
        /// statistics rather than a facility's or storage's queue.
        /// </summary>
        internal static FSharpFunc<T, Eventive<int>> QueueContent<T>(Queue entity) => new QueueContentEvent<T>(entity);

        /// <summary>
        /// IntDynamicBinderF receives the queue content count.
        /// </summary>
        internal static Simulation<NumericValue> QueueContentValue(Queue entity, Unit unit) =>
            new Simulation<NumericValue>(new IntDynamicBinderF(EventiveModule.RunInStartTime(VarModule.Tabulate(new QueueContentEvent<Unit>(entity).Invoke(unit)))));

        /// <summary>
        /// Uses GetQueueDefinition, so the handle must refer to a queue.
        /// </summary>
        public static Simulation<NumericValue> QueueContentDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new QueueRunnerFirst(ArrayOps.GetScalar(ModelFactory.GetQueueDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// Queue content as TimingStats&lt;int&gt;.
        /// </summary>
        internal static FSharpFunc<T, Eventive<TimingStats<int>>> QueueContentStats<T>(Queue entity) => new QueueContentStatsEvent<T>(entity);

        /// <summary>
        /// TimingStatsDynamicBinderThird wraps the queue content summary.
        /// </summary>
        internal static Simulation<NumericValue> QueueContentStatsValue(Queue entity, Unit unit) =>
            new Simulation<NumericValue>(new TimingStatsDynamicBinderThird(EventiveModule.RunInStartTime(VarModule.Tabulate(new QueueContentStatsEvent<Unit>(entity).Invoke(unit)))));

        public static Simulation<NumericValue> QueueContentStatsDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new QueueRunnerSecond(ArrayOps.GetScalar(ModelFactory.GetQueueDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// An int count of enqueue operations on the queue.
        /// </summary>
        internal static FSharpFunc<T, Eventive<int>> QueueEnqueueCount<T>(Queue entity) => new QueueEnqueueCountEvent<T>(entity);

        /// <summary>
        /// IntDynamicBinderG wraps the enqueue count.
        /// </summary>
        internal static Simulation<NumericValue> QueueEnqueueCountValue(Queue entity, Unit unit) =>
            new Simulation<NumericValue>(new IntDynamicBinderG(EventiveModule.RunInStartTime(VarModule.Tabulate(new QueueEnqueueCountEvent<Unit>(entity).Invoke(unit)))));

        public static Simulation<NumericValue> QueueEnqueueCountDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new QueueRunnerThird(ArrayOps.GetScalar(ModelFactory.GetQueueDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// This generic method shares its name with the two-parameter simulation member below. C#
        /// picks by argument count, so a one-argument call with explicit T gets the closure and a
        /// call with unit gets the simulation.
        /// </summary>
        internal static FSharpFunc<T, Eventive<int>> QueueZeroEntryEnqueueCount<T>(Queue entity) => new QueueEventFunction<T>(entity);

        /// <summary>
        /// DynamicsIntRun wraps the tabulated count of zero-entry enqueues.
        /// </summary>
        internal static Simulation<NumericValue> QueueZeroEntryEnqueueCount(Queue entity, Unit unit) =>
            new Simulation<NumericValue>(new DynamicsIntRun(EventiveModule.RunInStartTime(VarModule.Tabulate(new QueueEventFunction<Unit>(entity).Invoke(unit)))));

        public static Simulation<NumericValue> QueueZeroEntryEnqueueCountDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new QueueSimulationRun(ArrayOps.GetScalar(ModelFactory.GetQueueDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// Same overloading as QueueZeroEntryEnqueueCount: the generic form returns the
        /// SamplingStats&lt;double&gt; closure and the two-parameter form the simulation.
        /// </summary>
        internal static FSharpFunc<T, Eventive<SamplingStats<double>>> QueueWaitTime<T>(Queue entity) => new QueueWaitTimeFunction<T>(entity);

        /// <summary>
        /// SamplingStatsRun receives the sampled queue wait times.
        /// </summary>
        internal static Simulation<NumericValue> QueueWaitTime(Queue entity, Unit unit) =>
            new Simulation<NumericValue>(new SamplingStatsRun(EventiveModule.RunInStartTime(VarModule.Tabulate(new QueueWaitTimeFunction<Unit>(entity).Invoke(unit)))));

        public static Simulation<NumericValue> QueueWaitTimeDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new QueueStatsRun(ArrayOps.GetScalar(ModelFactory.GetQueueDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// A separate SamplingStats&lt;double&gt; for wait times of non-zero entries, read through
        /// its own closure class.
        /// </summary>
        internal static FSharpFunc<T, Eventive<SamplingStats<double>>> QueueNonZeroEntryWaitTime<T>(Queue entity) => new NonZeroQueueWaitTimeFunction<T>(entity);

        /// <summary>
        /// SamplingStatsSimulationRun wraps the non-zero-entry wait times.
        /// </summary>
        internal static Simulation<NumericValue> QueueNonZeroEntryWaitTime(Queue entity, Unit unit) =>
            new Simulation<NumericValue>(new SamplingStatsSimulationRun(EventiveModule.RunInStartTime(VarModule.Tabulate(new NonZeroQueueWaitTimeFunction<Unit>(entity).Invoke(unit)))));

        public static Simulation<NumericValue> QueueNonZeroEntryWaitTimeDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new QueueCountRun(ArrayOps.GetScalar(ModelFactory.GetQueueDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// A link chain is typed by the same FSharpMap&lt;string, object&gt; attribute map that the
        /// transacts elsewhere in Arithmetic carry.
        /// </summary>
        internal static FSharpFunc<T, Eventive<int>> LinkChainQueueLength<T>(LinkChain<FSharpMap<string, object>> entity) => new LinkChainQueueCountFunction<T>(entity);

        /// <summary>
        /// DynamicsIntGRun receives the link chain's int queue count.
        /// </summary>
        internal static Simulation<NumericValue> LinkChainQueueCount(LinkChain<FSharpMap<string, object>> entity, Unit unit) =>
            new Simulation<NumericValue>(new DynamicsIntGRun(EventiveModule.RunInStartTime(VarModule.Tabulate(new LinkChainQueueCountFunction<Unit>(entity).Invoke(unit)))));

        /// <summary>
        /// Uses GetLinkChainDefinition for the lookup, so the handle must refer to a link chain.
        /// </summary>
        public static Simulation<NumericValue> LinkChainQueueLengthDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new LinkChainSimulationRun(ArrayOps.GetScalar(ModelFactory.GetLinkChainDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// The queue length of the link chain as TimingStats&lt;int&gt;.
        /// </summary>
        internal static FSharpFunc<T, Eventive<TimingStats<int>>> LinkChainQueueLengthStats<T>(LinkChain<FSharpMap<string, object>> entity) => new LinkChainQueueCountStatsFunction<T>(entity);

        /// <summary>
        /// TimingStatsRun wraps the link chain's count summary.
        /// </summary>
        internal static Simulation<NumericValue> LinkChainQueueCountStats(LinkChain<FSharpMap<string, object>> entity, Unit unit) =>
            new Simulation<NumericValue>(new TimingStatsRun(EventiveModule.RunInStartTime(VarModule.Tabulate(new LinkChainQueueCountStatsFunction<Unit>(entity).Invoke(unit)))));

        public static Simulation<NumericValue> LinkChainQueueLengthStatsDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new LinkChainCountStatsRun(ArrayOps.GetScalar(ModelFactory.GetLinkChainDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// Overloaded name again. The generic form yields the double total of link chain wait time.
        /// </summary>
        internal static FSharpFunc<T, Eventive<double>> LinkChainTotalWaitTime<T>(LinkChain<FSharpMap<string, object>> entity) => new LinkChainTotalWaitTimeFunction<T>(entity);

        /// <summary>
        /// DoubleRun receives the double total.
        /// </summary>
        internal static Simulation<NumericValue> LinkChainTotalWaitTime(LinkChain<FSharpMap<string, object>> entity, Unit unit) =>
            new Simulation<NumericValue>(new DoubleRun(EventiveModule.RunInStartTime(VarModule.Tabulate(new LinkChainTotalWaitTimeFunction<Unit>(entity).Invoke(unit)))));

        public static Simulation<NumericValue> LinkChainTotalWaitTimeDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new LinkChainWaitRun(ArrayOps.GetScalar(ModelFactory.GetLinkChainDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// Sampled link chain wait times, as SamplingStats&lt;double&gt;.
        /// </summary>
        internal static FSharpFunc<T, Eventive<SamplingStats<double>>> LinkChainWaitTime<T>(LinkChain<FSharpMap<string, object>> entity) => new LinkChainWaitTimeFunction<T>(entity);

        /// <summary>
        /// SamplingRunFromDynamics wraps the sampled wait times.
        /// </summary>
        internal static Simulation<NumericValue> LinkChainWaitTime(LinkChain<FSharpMap<string, object>> entity, Unit unit) =>
            new Simulation<NumericValue>(new SamplingRunFromDynamics(EventiveModule.RunInStartTime(VarModule.Tabulate(new LinkChainWaitTimeFunction<Unit>(entity).Invoke(unit)))));

        public static Simulation<NumericValue> LinkChainWaitTimeDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new LinkChainQueueRun(ArrayOps.GetScalar(ModelFactory.GetLinkChainDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// The average residence time as a double. The generic and two-parameter overloads share
        /// the name.
        /// </summary>
        internal static FSharpFunc<T, Eventive<double>> LinkChainAverageResidenceTime<T>(LinkChain<FSharpMap<string, object>> entity) => new LinkChainAverageResidenceTimeFunction<T>(entity);

        /// <summary>
        /// DoubleDynamicsRun receives the average.
        /// </summary>
        internal static Simulation<NumericValue> LinkChainAverageResidenceTime(LinkChain<FSharpMap<string, object>> entity, Unit unit) =>
            new Simulation<NumericValue>(new DoubleDynamicsRun(EventiveModule.RunInStartTime(VarModule.Tabulate(new LinkChainAverageResidenceTimeFunction<Unit>(entity).Invoke(unit)))));

        public static Simulation<NumericValue> LinkChainAverageResidenceTimeDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new LinkChainCounterRun(ArrayOps.GetScalar(ModelFactory.GetLinkChainDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// TransactCounter takes no type argument. TransactCounterTotalCount is overloaded in the
        /// same way as the queue members.
        /// </summary>
        internal static FSharpFunc<T, Eventive<int>> TransactCounterTotalCount<T>(TransactCounter entity) => new TransactCountFunction<T>(entity);

        /// <summary>
        /// IntDynamicsRun wraps the counter's total count.
        /// </summary>
        internal static Simulation<NumericValue> TransactCounterTotalCount(TransactCounter entity, Unit unit) =>
            new Simulation<NumericValue>(new IntDynamicsRun(EventiveModule.RunInStartTime(VarModule.Tabulate(new TransactCountFunction<Unit>(entity).Invoke(unit)))));

        /// <summary>
        /// Uses GetTransactCounterDefinition, so the handle must refer to a transact counter.
        /// </summary>
        public static Simulation<NumericValue> TransactCounterTotalCountDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new TransactCounterRun(ArrayOps.GetScalar(ModelFactory.GetTransactCounterDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// A second int of the same counter, read through TransactCounterCountFunction, separate
        /// from the total count.
        /// </summary>
        internal static FSharpFunc<T, Eventive<int>> TransactCounterCount<T>(TransactCounter entity) => new TransactCounterCountFunction<T>(entity);

        /// <summary>
        /// IntDynamicsRunner, not the IntDynamicsRun of the total count, receives this int
        /// eventive.
        /// </summary>
        internal static Simulation<NumericValue> TransactCounterCount(TransactCounter entity, Unit unit) =>
            new Simulation<NumericValue>(new IntDynamicsRunner(EventiveModule.RunInStartTime(VarModule.Tabulate(new TransactCounterCountFunction<Unit>(entity).Invoke(unit)))));

        public static Simulation<NumericValue> TransactCounterCountDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new TransactCounterSimulationRun(ArrayOps.GetScalar(ModelFactory.GetTransactCounterDefinition(ToBlockHandle(entity)))));


        /// <summary>
        /// The rate is a double. Its run member is named TransactCounterSimulation but still
        /// applies TransactCounterRateEvent.
        /// </summary>
        internal static FSharpFunc<T, Eventive<double>> TransactCounterRate<T>(TransactCounter entity) => new TransactCounterRateEvent<T>(entity);

        /// <summary>
        /// DoubleDynamicsRunner wraps the tabulated rate.
        /// </summary>
        internal static Simulation<NumericValue> TransactCounterSimulation(TransactCounter entity, Unit unit) =>
            new Simulation<NumericValue>(new DoubleDynamicsRunner(EventiveModule.RunInStartTime(VarModule.Tabulate(new TransactCounterRateEvent<Unit>(entity).Invoke(unit)))));

        /// <summary>
        /// The last expression, passing the resolved transact counter to TransactCounterRunner.
        /// </summary>
        public static Simulation<NumericValue> TransactCounterRateDynamicsExpression(NumericValue entity) =>
            new Simulation<NumericValue>(new TransactCounterRunner(ArrayOps.GetScalar(ModelFactory.GetTransactCounterDefinition(ToBlockHandle(entity)))));

    }
}
