using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop
{
    /// <summary>
    /// Builds the processes, simulations and dynamics of Arithmetic out of the closure classes
    /// that do the work (for example RunBlockHandler for a priority block, RefBlockDispatcher for
    /// a reference assignment).
    /// </summary>
    public static partial class Arithmetic
    {
        /// <summary>
        /// Runs the priority block for the transact and then gives the transact that priority
        /// (see PriorityBlock): the int the block yields reaches A(int, transact) through
        /// IntProcContinuation and RunIndexedBlockClosure.
        /// </summary>
        internal static Proc<Transact<FSharpMap<string, object>>> A(
            Block<Transact<FSharpMap<string, object>>, int> priorityBlock,
            Transact<FSharpMap<string, object>> transact) =>
            new Proc<Transact<FSharpMap<string, object>>>(new RunBlockHandler(priorityBlock, transact));

        /// <summary>
        /// Sets the priority of the transact and passes it on.
        /// </summary>
        internal static Proc<Transact<FSharpMap<string, object>>> A(
            int priority, Transact<FSharpMap<string, object>> transact) =>
            TransactModule.WithPriority(transact, priority);

        /// <summary>
        /// Computes the value block for the transact and stores the result under the attribute
        /// name (see AssignmentBlock).
        /// </summary>
        internal static Proc<Transact<FSharpMap<string, object>>> A(
            string name,
            Block<Transact<FSharpMap<string, object>>, double> valueBlock,
            Transact<FSharpMap<string, object>> transact) =>
            new Proc<Transact<FSharpMap<string, object>>>(new RunNamedDelayHandler(name, valueBlock, transact));

        /// <summary>
        /// Runs the condition block for the transact, then the computation or the process branch
        /// depending on its answer (BlockRunGuard and BlockProcessContinuation).
        /// </summary>
        internal static Proc<double> ConditionalProcess(
            Simulation<NumericValue> computation,
            Simulation<NumericValue> process,
            Block<Transact<FSharpMap<string, object>>, bool> condition,
            Transact<FSharpMap<string, object>> transact) =>
            new Proc<double>(new BlockRunGuard(computation, process, condition, transact));

        /// <summary>
        /// Runs the delay block for the transact and passes the transact on (RunBlockWithHandlers).
        /// </summary>
        internal static Proc<Transact<FSharpMap<string, object>>> RunBlock(
            Block<Transact<FSharpMap<string, object>>, double> block,
            Transact<FSharpMap<string, object>> transact) =>
            new Proc<Transact<FSharpMap<string, object>>>(new RunBlockWithHandlers(block, transact));

        /// <summary>
        /// Computes the selector for the transact and writes it into the reference behind the
        /// handle (RefBlockDispatcher picks the reference kind).
        /// </summary>
        internal static Proc<Transact<FSharpMap<string, object>>> AssignRef(
            NumericValue selector, BlockHandle reference, Transact<FSharpMap<string, object>> transact) =>
            new Proc<Transact<FSharpMap<string, object>>>(new RefBlockDispatcher(selector, reference, transact));

        /// <summary>
        /// Runs the condition block for the transact and then the true or the false branch
        /// (BlockRunContinuation2).
        /// </summary>
        internal static Proc<Unit> RunGuardedBlock(
            Block<Transact<FSharpMap<string, object>>, bool> condition,
            Simulation<Block<Transact<FSharpMap<string, object>>, Unit>> trueBranch,
            Simulation<Block<Transact<FSharpMap<string, object>>, Unit>> falseBranch,
            Transact<FSharpMap<string, object>> transact) =>
            new Proc<Unit>(new BlockRunContinuation2(condition, trueBranch, falseBranch, transact));

        /// <summary>
        /// Runs the value process, writes its result into the reference, then passes the transact
        /// on unchanged. The int and double reference assignments of RefBlockDispatcher use it.
        /// </summary>
        [Serializable]
        internal class RefValueAssignProcess<TValue> : FSharpFunc<Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>, Unit>
        {
            public Transact<FSharpMap<string, object>> Input;
            public Ref<TValue> Reference;
            public Proc<TValue> ValueProcess;

            internal RefValueAssignProcess(Transact<FSharpMap<string, object>> input, Ref<TValue> reference, Proc<TValue> valueProcess)
            {
                this.Input = input;
                this.Reference = reference;
                this.ValueProcess = valueProcess;
            }

            public override Unit Invoke(Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point> args)
            {
                ProcId processId = args.Item1;
                ContParams<Transact<FSharpMap<string, object>>> parameters = args.Item2;
                Point point = args.Item3;
                if (parameters.Aux.Id.CancellationActivated)
                {
                    parameters.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(parameters.Aux.CCont, null, point);
                }
                FSharpFunc<TValue, FSharpFunc<Point, Unit>> writer =
                    new RefValueWriter<TValue>(this.Input, this.Reference, processId, parameters);
                var valueParams = new ContParams<TValue>(writer, parameters.Aux);
                return this.ValueProcess.Invoke.Invoke(new Tuple<ProcId, ContParams<TValue>, Point>(processId, valueParams, point));
            }
        }

        /// <summary>
        /// Receives the computed value, writes it and resumes with the transact, in the same way
        /// as TimingStatsWriter2 does for timing statistics.
        /// </summary>
        [Serializable]
        internal sealed class RefValueWriter<TValue> : OptimizedClosures.FSharpFunc<TValue, Point, Unit>
        {
            public Transact<FSharpMap<string, object>> Input;
            public Ref<TValue> Reference;
            public ProcId ProcessId;
            public ContParams<Transact<FSharpMap<string, object>>> Parameters;

            internal RefValueWriter(Transact<FSharpMap<string, object>> input, Ref<TValue> reference, ProcId processId,
                ContParams<Transact<FSharpMap<string, object>>> parameters)
            {
                this.Input = input;
                this.Reference = reference;
                this.ProcessId = processId;
                this.Parameters = parameters;
            }

            public override Unit Invoke(TValue value, Point point)
            {
                Proc<Transact<FSharpMap<string, object>>> proc = null;
                Exception error = null;
                try
                {
                    Eventive<Unit> write = RefModule.Write(value, this.Reference);
                    Proc<Unit> writeProc = new Proc<Unit>(new EventiveStepHandler(write));
                    proc = new Proc<Transact<FSharpMap<string, object>>>(new CancellableProcContinuation(this.Input, writeProc));
                }
                catch (Exception exn)
                {
                    error = exn is System.Runtime.CompilerServices.RuntimeWrappedException wrapped
                        ? (Exception)wrapped.WrappedException
                        : exn;
                }
                if (error == null)
                {
                    return proc.Invoke.Invoke(new Tuple<ProcId, ContParams<Transact<FSharpMap<string, object>>>, Point>(
                        this.ProcessId, this.Parameters, point));
                }
                return FSharpFunc<Exception, Point>.InvokeFast<Unit>(this.Parameters.Aux.ECont, error, point);
            }
        }

        [Serializable]
        internal sealed class IntProcessRunner : RefValueAssignProcess<int>
        {
            internal IntProcessRunner(Transact<FSharpMap<string, object>> input, Ref<int> reference, Proc<int> valueProcess)
                : base(input, reference, valueProcess)
            {
            }
        }

        [Serializable]
        internal sealed class DoubleProcessRunner : RefValueAssignProcess<double>
        {
            internal DoubleProcessRunner(Transact<FSharpMap<string, object>> input, Ref<double> reference, Proc<double> valueProcess)
                : base(input, reference, valueProcess)
            {
            }
        }

        internal static FSharpFunc<T, Eventive<int>> ReadReference<T>(Ref<int> reference) =>
            new IntRefReadEvent<T>(reference);

        internal static FSharpFunc<T, Eventive<double>> ReadReference<T>(Ref<double> reference) =>
            new DoubleRefReadEvent<T>(reference);

        internal static FSharpFunc<T, Eventive<SamplingStats<int>>> ReadReference<T>(Ref<SamplingStats<int>> reference) =>
            new IntSamplingStatsRefReadEvent<T>(reference);

        internal static FSharpFunc<T, Eventive<SamplingStats<double>>> ReadReference<T>(Ref<SamplingStats<double>> reference) =>
            new DoubleSamplingStatsRefReadEvent<T>(reference);

        internal static FSharpFunc<T, Eventive<TimingStats<int>>> ReadReference<T>(Ref<TimingStats<int>> reference) =>
            new IntTimingStatsRefReadEvent<T>(reference);

        internal static FSharpFunc<T, Eventive<TimingStats<double>>> ReadReference<T>(Ref<TimingStats<double>> reference) =>
            new DoubleTimingStatsRefReadEvent<T>(reference);

        /// <summary>
        /// The value behind a reference handle, read in every run.
        /// </summary>
        public static Simulation<NumericValue> ReferenceComputationValueDynamicsExpression(NumericValue reference) =>
            new Simulation<NumericValue>(new EntitySourceRunner(AsBlockHandle(reference)));

        /// <summary>
        /// The change signal of a reference handle, as a simulation that yields it in every run.
        /// </summary>
        public static Simulation<NumericValue> ReferenceComputationChangedDynamicsExpression(NumericValue reference) =>
            new Simulation<NumericValue>(new ConstantRunEight(ReferenceComputationChangedExpression(reference)));

        /// <summary>
        /// Picks a branch per run from a parameter.
        /// </summary>
        internal static Simulation<NumericValue> SelectBranch(Simulation<NumericValue> whenTrue, Simulation<NumericValue> whenFalse,
            Parameter<bool> condition, Unit unit) =>
            new Simulation<NumericValue>(new ConditionalSimulation(whenTrue, whenFalse,
                new Simulation<bool>(new ParameterValueFunction(condition))));

        /// <summary>
        /// Picks a branch per run from a simulation.
        /// </summary>
        internal static Simulation<NumericValue> SelectBranch(Simulation<NumericValue> whenTrue, Simulation<NumericValue> whenFalse,
            Simulation<bool> condition, Unit unit) =>
            new Simulation<NumericValue>(new ConditionalBranchSimulation(whenTrue, whenFalse, condition));

        /// <summary>
        /// Picks a branch at every point from dynamics; the result is read as a double.
        /// </summary>
        internal static Dynamics<double> SelectBranch(Simulation<NumericValue> whenTrue, Simulation<NumericValue> whenFalse,
            Dynamics<bool> condition, Unit unit) =>
            new Dynamics<double>(new DynamicsBranchValue(whenTrue, whenFalse, condition));

        /// <summary>
        /// The branch for an already known flag, read as double dynamics.
        /// </summary>
        internal static Dynamics<double> SelectBranch(Simulation<NumericValue> whenTrue, Simulation<NumericValue> whenFalse, bool flag)
        {
            Simulation<NumericValue> branch = flag ? whenTrue : whenFalse;
            return new Dynamics<double>(new DynamicsToDouble(new Dynamics<NumericValue>(new RunSimulationAtPoint(branch))));
        }

        /// <summary>
        /// A range with constant integer bounds, both inclusive.
        /// </summary>
        public static NumericValue FromRange(NumericValue low, NumericValue high)
        {
            int lo = ArrayOps.GetScalar<int>(ClosureFactory.ToConstant<int>(AsIntCell(low)));
            int hi = ArrayOps.GetScalar<int>(ClosureFactory.ToConstant<int>(AsIntCell(high)));
            return NumericValue.Wrap(RangeOperations.FromBounds(lo, hi));
        }

        /// <summary>
        /// Applies a float function to the value; the same as LiftFloat.
        /// </summary>
        public static NumericValue MapFloat(FSharpFunc<double, double> function, NumericValue value) =>
            LiftFloat(function, value);

        /// <summary>
        /// Stacks the values into an array along the given dimension.
        /// </summary>
        public static NumericValue FromArray(int dimension, NumericValue[] values) =>
            CombineValues(dimension, values, null);

        private static readonly FSharpFunc<int, FSharpFunc<int, int>> AddInts =
            FSharpFunc<int, FSharpFunc<int, int>>.FromConverter(x => FSharpFunc<int, int>.FromConverter(y => x + y));

        private static readonly FSharpFunc<double, FSharpFunc<double, double>> AddDoubles =
            FSharpFunc<double, FSharpFunc<double, double>>.FromConverter(x => FSharpFunc<double, double>.FromConverter(y => x + y));

        private static readonly FSharpFunc<int, FSharpFunc<int, int>> SubtractInts =
            FSharpFunc<int, FSharpFunc<int, int>>.FromConverter(x => FSharpFunc<int, int>.FromConverter(y => x - y));

        private static readonly FSharpFunc<double, FSharpFunc<double, double>> SubtractDoubles =
            FSharpFunc<double, FSharpFunc<double, double>>.FromConverter(x => FSharpFunc<double, double>.FromConverter(y => x - y));

        /// <summary>
        /// Whole plus whole stays whole; a double on either side promotes the other, as in Multiply.
        /// </summary>
        public static NumericValue Add(NumericValue lhs, NumericValue rhs) =>
            LiftIntOrDouble(AddInts, AddDoubles, lhs, rhs);

        public static NumericValue Subtract(NumericValue lhs, NumericValue rhs) =>
            LiftIntOrDouble(SubtractInts, SubtractDoubles, lhs, rhs);

        private static NumericValue LiftIntOrDouble(
            FSharpFunc<int, FSharpFunc<int, int>> intOp, FSharpFunc<double, FSharpFunc<double, double>> doubleOp,
            NumericValue lhs, NumericValue rhs)
        {
            bool lhsWhole = lhs.Tag == 1 || lhs.Tag == 3;
            bool rhsWhole = rhs.Tag == 1 || rhs.Tag == 3;
            if ((!lhsWhole && lhs.Tag != 4) || (!rhsWhole && rhs.Tag != 4))
            {
                throw new DefinitionError("Expected numeric operands.");
            }
            if (lhsWhole && rhsWhole)
            {
                return NumericValue.Wrap(ClosureFactory.LiftBinary(intOp, IntOutcome(lhs), IntOutcome(rhs)));
            }
            return NumericValue.Wrap(ClosureFactory.LiftBinary(doubleOp, DoubleOutcome(lhs), DoubleOutcome(rhs)));
        }

        /// <summary>
        /// A storage of the given constant capacity, created in every run.
        /// </summary>
        public static Simulation<NumericValue> CreateStorage(NumericValue capacity)
        {
            int size = ArrayOps.GetScalar<int>(ClosureFactory.ToConstant<int>(AsIntCell(capacity)));
            return SimulationModule.Map<BlockHandle, NumericValue>(GToGMapper1.Instance, ModelFactory.StorageSimulation(size));
        }
    }
}
