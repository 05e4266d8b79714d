/*
 * Builds simulations that each create one model entity and hand it on as a BlockHandle through a
 * bind closure for that kind of entity. The queue, facility, storage, link chains and transact
 * counter are created by an eventive computation passed through EventiveModule.RunInStartTime. The
 * match chain and the references are created directly by their modules. The public CreateIntRef,
 * CreateRef and StorageSimulation overloads only wrap their argument in a simulation closure for
 * that kind.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop
{
    public static partial class ModelFactory
    {
        /// <summary>
        /// Each entity is made at the start time of the run and handed on as the entity value.
        /// </summary>
        internal static Simulation<BlockHandle> CreateQueueState(Unit unit) =>
            new Simulation<BlockHandle>(new QueueBindFunc(EventiveModule.RunInStartTime(QueueModule.Create())));

        /// <summary>
        /// Creates a facility whose transacts carry string-keyed attribute maps.
        /// </summary>
        internal static Simulation<BlockHandle> CreateFacilityState(Unit unit) =>
            new Simulation<BlockHandle>(new FacilityBindFunc(EventiveModule.RunInStartTime(FacilityModule.Create<FSharpMap<string, object>>())));

        /// <summary>
        /// The capacity is passed unchanged to StorageModule.Create.
        /// </summary>
        internal static Simulation<BlockHandle> CreateIntState(int capacity, Unit unit) =>
            new Simulation<BlockHandle>(new StorageBindFunc(EventiveModule.RunInStartTime(StorageModule.Create(capacity))));

        /// <summary>
        /// Creates a match chain through MatchChainModule.Create, without RunInStartTime.
        /// </summary>
        internal static Simulation<BlockHandle> CreateStorageState(Unit unit) =>
            new Simulation<BlockHandle>(new MatchChainBindFunc(MatchChainModule.Create()));

        /// <summary>
        /// Creates a link chain with first-come-first-served order.
        /// </summary>
        internal static Simulation<BlockHandle> CreateMatchChainState(Unit unit) =>
            new Simulation<BlockHandle>(new LinkChainBindFunc(EventiveModule.RunInStartTime(LinkChainModule.CreateUsingFCFS<FSharpMap<string, object>>())));

        /// <summary>
        /// Creates a link chain with last-come-first-served order.
        /// </summary>
        internal static Simulation<BlockHandle> CreateTransactCounterState(Unit unit) =>
            new Simulation<BlockHandle>(new LinkChainFirstBindFunc(EventiveModule.RunInStartTime(LinkChainModule.CreateUsingLCFS<FSharpMap<string, object>>())));

        /// <summary>
        /// Creates a link chain with service in random order.
        /// </summary>
        internal static Simulation<BlockHandle> CreateLinkChainState(Unit unit) =>
            new Simulation<BlockHandle>(new LinkChainSecondBindFunc(EventiveModule.RunInStartTime(LinkChainModule.CreateUsingSIRO<FSharpMap<string, object>>())));

        /// <summary>
        /// Creates a link chain ordered by transact priority.
        /// </summary>
        internal static Simulation<BlockHandle> CreateRefIntState(Unit unit) =>
            new Simulation<BlockHandle>(new LinkChainThirdBindFunc(EventiveModule.RunInStartTime(LinkChainModule.CreateUsingPriorities<FSharpMap<string, object>>())));

        /// <summary>
        /// Creates a transact counter at the start time.
        /// </summary>
        internal static Simulation<BlockHandle> CreateRefDoubleState(Unit unit) =>
            new Simulation<BlockHandle>(new TransactCounterBindFunc(EventiveModule.RunInStartTime(TransactCounterModule.Create())));

        /// <summary>
        /// Creates an int reference that holds value.
        /// </summary>
        internal static Simulation<BlockHandle> CreateCountState(int value, Unit unit) =>
            new Simulation<BlockHandle>(new RefIntBindFunc(RefModule.Create(value)));

        /// <summary>
        /// Creates a double reference that holds value.
        /// </summary>
        internal static Simulation<BlockHandle> CreateDoubleState(double value, Unit unit) =>
            new Simulation<BlockHandle>(new RefDoubleBindFunc(RefModule.Create(value)));

        /// <summary>
        /// These four overloads create a reference that holds the given statistics value, with a
        /// bind closure for its element and statistics type.
        /// </summary>
        internal static Simulation<BlockHandle> CreateSamplingState(SamplingStats<int> value, Unit unit) =>
            new Simulation<BlockHandle>(new SamplingIntBindFunc(RefModule.Create(value)));

        internal static Simulation<BlockHandle> CreateSamplingState(SamplingStats<double> value, Unit unit) =>
            new Simulation<BlockHandle>(new SamplingDoubleBindFunc(RefModule.Create(value)));

        internal static Simulation<BlockHandle> CreateTimingState(TimingStats<int> value, Unit unit) =>
            new Simulation<BlockHandle>(new TimingIntBindFunc(RefModule.Create(value)));

        internal static Simulation<BlockHandle> CreateTimingState(TimingStats<double> value, Unit unit) =>
            new Simulation<BlockHandle>(new TimingDoubleBindFunc(RefModule.Create(value)));

        /// <summary>
        /// A reference holding the initial value, made anew in every run.
        /// </summary>
        public static Simulation<BlockHandle> CreateIntRef(int value) => new Simulation<BlockHandle>(new CountFacilitySimulationFunc(value));

        public static Simulation<BlockHandle> CreateRef(double value) => new Simulation<BlockHandle>(new DoubleSimulationFunc(value));

        public static Simulation<BlockHandle> CreateRef(SamplingStats<int> value) => new Simulation<BlockHandle>(new SamplingIntSimulationFunc(value));

        public static Simulation<BlockHandle> CreateRef(SamplingStats<double> value) => new Simulation<BlockHandle>(new SamplingDoubleSimulationFunc(value));

        public static Simulation<BlockHandle> CreateRef(TimingStats<int> value) => new Simulation<BlockHandle>(new TimingIntSimulationFunc(value));

        public static Simulation<BlockHandle> CreateRef(TimingStats<double> value) => new Simulation<BlockHandle>(new TimingDoubleSimulationFunc(value));

        /// <summary>
        /// A storage of the given capacity, made anew in every run.
        /// </summary>
        public static Simulation<BlockHandle> StorageSimulation(int capacity) => new Simulation<BlockHandle>(new IntSimulationFunc(capacity));
    }
}
