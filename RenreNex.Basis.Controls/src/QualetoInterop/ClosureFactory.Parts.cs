/*
 * Turns simulation values of several kinds into the processes, simulations and dynamics that
 * blocks run for each transact. Each member wraps its inputs in a continuation or thunk object and
 * returns at once. Most process builders ignore the transact. The others either call an Eventive
 * function on it or pass it on to a block run or to the wrapped object. The condition helpers wrap
 * a Simulation<Cell<bool>> source with a condition given as a parameter, simulation, dynamics or
 * block. The branch helpers take a true simulation and a false simulation and choose between them
 * by a condition.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop
{
    public static partial class ClosureFactory
    {
        /// <summary>
        /// The process that gives the value; the transact is not read.
        /// </summary>
        internal static Proc<T> ToProc<T>(T value, Transact<FSharpMap<string, object>> transact) => new Proc<T>(new ValueContinuation2<T>(value));

        /// <summary>
        /// The transact is not read. The Simulation and Dynamics overloads below differ only in the
        /// runner object that wraps the computation.
        /// </summary>
        internal static Proc<T> ToProc<T>(Parameter<T> parameter, Transact<FSharpMap<string, object>> transact) => new Proc<T>(new ParameterTryRun<T>(parameter));

        internal static Proc<T> ToProc<T>(Simulation<T> simulation, Transact<FSharpMap<string, object>> transact) => new Proc<T>(new SimulationRunHandler<T>(simulation));

        internal static Proc<T> ToProc<T>(Dynamics<T> dynamics, Transact<FSharpMap<string, object>> transact) => new Proc<T>(new DynamicsRunHandler<T>(dynamics));

        /// <summary>
        /// The process that gives the value the function computes for the transact.
        /// </summary>
        internal static Proc<T> ToProc<T>(FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T>> function, Transact<FSharpMap<string, object>> transact) =>
            new Proc<T>(new EventiveRunHandler<T>(function.Invoke(transact)));

        /// <summary>
        /// Takes the same inputs as the ToProc overloads above but wraps them in the ContStep
        /// objects, and it also leaves the transact unread.
        /// </summary>
        internal static Proc<T> a<T>(Parameter<T> parameter, Transact<FSharpMap<string, object>> transact) => new Proc<T>(new ParameterContStep<T>(parameter));

        internal static Proc<T> a<T>(Simulation<T> simulation, Transact<FSharpMap<string, object>> transact) => new Proc<T>(new SimulationContStep<T>(simulation));

        internal static Proc<T> a<T>(Dynamics<T> dynamics, Transact<FSharpMap<string, object>> transact) => new Proc<T>(new DynamicsContStep<T>(dynamics));

        /// <summary>
        /// Maps the function-valued parameter to its result for value, so the function is applied
        /// only when the parameter is computed, and then wraps that in the process.
        /// </summary>
        internal static Proc<TResult> Apply<T, TResult>(Parameter<FSharpFunc<T, TResult>> function, T value) =>
            new Proc<TResult>(new ContinuationWithExceptionHandler<TResult>(ParameterModule.Map(FuncConvert.FromFunc<FSharpFunc<T, TResult>, TResult>(f => f.Invoke(value)), function)));

        internal static Proc<TResult> Apply<T, TResult>(Simulation<FSharpFunc<T, TResult>> function, T value) =>
            new Proc<TResult>(new GuardedSimulationRunner<TResult>(SimulationModule.Map(FuncConvert.FromFunc<FSharpFunc<T, TResult>, TResult>(f => f.Invoke(value)), function)));

        internal static Proc<TResult> Apply<T, TResult>(Dynamics<FSharpFunc<T, TResult>> function, T value) =>
            new Proc<TResult>(new GuardedDynamicsRunner<TResult>(DynamicsModule.Map(FuncConvert.FromFunc<FSharpFunc<T, TResult>, TResult>(f => f.Invoke(value)), function)));

        /// <summary>
        /// Maps function over the parameter first, so the process gives function(parameter value)
        /// rather than the raw value.
        /// </summary>
        internal static Proc<TResult> A<T, TResult>(Parameter<T> parameter, FSharpFunc<T, TResult> function) =>
            new Proc<TResult>(new ParameterRunGuard<TResult>(ParameterModule.Map(function, parameter)));

        internal static Proc<TResult> A<T, TResult>(Simulation<T> simulation, FSharpFunc<T, TResult> function) =>
            new Proc<TResult>(new SimulationRunGuard<TResult>(SimulationModule.Map(function, simulation)));

        internal static Proc<TResult> LiftDynamicsToProc<T, TResult>(Dynamics<T> dynamics, FSharpFunc<T, TResult> function) =>
            new Proc<TResult>(new DynamicsContinuation<TResult>(DynamicsModule.Map(function, dynamics)));

        /// <summary>
        /// Calls function on the transact at once, while the process is being built, not when it
        /// runs.
        /// </summary>
        internal static Proc<T> LiftEventiveToProc<T>(FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T>> function, Transact<FSharpMap<string, object>> transact) =>
            new Proc<T>(new EventiveContinuation<T>(function.Invoke(transact)));

        /// <summary>
        /// The transact passes the block; the function computed for it is applied to the result.
        /// </summary>
        internal static Proc<TResult> RunBlockEventive<T, TResult>(FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<FSharpFunc<T, TResult>>> function, Block<Transact<FSharpMap<string, object>>, T> block, Transact<FSharpMap<string, object>> transact) =>
            BlockModule.Run(transact, BlockModule.Ap(new Block<Transact<FSharpMap<string, object>>, FSharpFunc<T, TResult>>(new EventiveProcRunner<FSharpFunc<T, TResult>>(function)), block));

        /// <summary>
        /// The transact is not read; the process just gives value.
        /// </summary>
        internal static Proc<T> ValueProc<T>(T value, Transact<FSharpMap<string, object>> transact) => new Proc<T>(new ContinuationInvokeClosure<T>(value));

        /// <summary>
        /// Passes both the body and the transact to SafeProcRunner, which runs them when the
        /// process runs.
        /// </summary>
        internal static Proc<Unit> ApplySimulationBlock(Simulation<Block<Transact<FSharpMap<string, object>>, Block<Transact<FSharpMap<string, object>>, Unit>>> body, Transact<FSharpMap<string, object>> transact) =>
            new Proc<Unit>(new SafeProcRunner(body, transact));

        /// <summary>
        /// The condition holds only when the parameter does and the source gives true.
        /// </summary>
        internal static Simulation<Cell<bool>> GuardWithParameter(Simulation<Cell<bool>> source, Parameter<bool> condition, Unit unit) =>
            new Simulation<Cell<bool>>(new BindSimulation(source, new Simulation<bool>(new ParameterValue(condition))));

        /// <summary>
        /// The simulation condition is handed over as is; the Parameter overload above first wraps
        /// its parameter as a Simulation&lt;bool&gt;.
        /// </summary>
        internal static Simulation<Cell<bool>> GuardWithSimulation(Simulation<Cell<bool>> source, Simulation<bool> condition, Unit unit) =>
            new Simulation<Cell<bool>>(new BindSimulationAlt(source, condition));

        /// <summary>
        /// With a Dynamics condition the result is a Dynamics&lt;bool&gt; rather than a Simulation
        /// of a cell.
        /// </summary>
        internal static Dynamics<bool> GuardWithDynamics(Simulation<Cell<bool>> source, Dynamics<bool> condition, Unit unit) =>
            new Dynamics<bool>(new BindTrajectory(source, condition));

        /// <summary>
        /// Passes the source, the condition block and the transact to ProcessBlockRun;
        /// RunBlockCondition below does the same with ProcessBlockRun2.
        /// </summary>
        internal static Proc<bool> RunBlockStep(Simulation<Cell<bool>> source, Block<Transact<FSharpMap<string, object>>, bool> condition, Transact<FSharpMap<string, object>> transact) =>
            new Proc<bool>(new ProcessBlockRun(source, condition, transact));

        /// <summary>
        /// The condition holds when the parameter does, or else when the source gives true.
        /// </summary>
        internal static Simulation<Cell<bool>> BindCondition(Simulation<Cell<bool>> source, Parameter<bool> condition, Unit unit) =>
            new Simulation<Cell<bool>>(new SimulationRunBind(source, new Simulation<bool>(new ParameterRunGetter(condition))));

        /// <summary>
        /// Same pairing as the Parameter overload, but the condition is already a simulation and is
        /// not wrapped.
        /// </summary>
        internal static Simulation<Cell<bool>> BindCondition(Simulation<Cell<bool>> source, Simulation<bool> condition, Unit unit) =>
            new Simulation<Cell<bool>>(new SimulationBindLift(source, condition));

        internal static Dynamics<bool> BindCondition(Simulation<Cell<bool>> source, Dynamics<bool> condition, Unit unit) =>
            new Dynamics<bool>(new DynamicsBindLift(source, condition));

        /// <summary>
        /// A dynamics that gives the same bool at every point.
        /// </summary>
        internal static Dynamics<bool> ConstantDynamics(bool value) => new Dynamics<bool>(new ConstantPointValue(value));

        internal static Proc<bool> RunBlockCondition(Simulation<Cell<bool>> source, Block<Transact<FSharpMap<string, object>>, bool> condition, Transact<FSharpMap<string, object>> transact) =>
            new Proc<bool>(new ProcessBlockRun2(source, condition, transact));

        /// <summary>
        /// The first simulation when the condition holds, else the second.
        /// </summary>
        internal static Simulation<Cell<T>> Branch<T>(Simulation<Cell<T>> whenTrue, Simulation<Cell<T>> whenFalse, Parameter<bool> condition, Unit unit) =>
            new Simulation<Cell<T>>(new SwitchBranchSimulation<T>(whenTrue, whenFalse, new Simulation<bool>(new ParameterValueReader(condition))));

        /// <summary>
        /// The condition is used as a simulation directly; the Parameter overload wraps its
        /// condition through ParameterValueReader first.
        /// </summary>
        internal static Simulation<Cell<T>> Branch<T>(Simulation<Cell<T>> whenTrue, Simulation<Cell<T>> whenFalse, Simulation<bool> condition, Unit unit) =>
            new Simulation<Cell<T>>(new ConditionalBranchSimulation<T>(whenTrue, whenFalse, condition));

        internal static Dynamics<T> Branch<T>(Simulation<Cell<T>> whenTrue, Simulation<Cell<T>> whenFalse, Dynamics<bool> condition, Unit unit) =>
            new Dynamics<T>(new DynamicsConditionalSelector<T>(whenTrue, whenFalse, condition));

        /// <summary>
        /// Per transact: runs the guard block and continues with the first or the second
        /// computation (ProcessStateHolder and ConditionProcess).
        /// </summary>
        internal static Proc<T> Branch<T>(Simulation<Cell<T>> whenTrue, Simulation<Cell<T>> whenFalse,
            Block<Transact<FSharpMap<string, object>>, bool> guard, Transact<FSharpMap<string, object>> transact) =>
            new Proc<T>(new ProcessStateHolder<T>(whenTrue, whenFalse, guard, transact));

        /// <summary>
        /// The choice is made once, here, from a plain bool. Only the chosen simulation goes into
        /// the result, the true side with the unsample runner and the false side with the sample
        /// runner.
        /// </summary>
        internal static Dynamics<T> Branch<T>(Simulation<Cell<T>> whenTrue, Simulation<Cell<T>> whenFalse, bool condition) =>
            condition
                ? new Dynamics<T>(new DynamicsUnwrapFunction<T>(new Dynamics<Cell<T>>(new SimulationPointRunner<T>(whenTrue))))
                : new Dynamics<T>(new DynamicsUnwrapSampleFunction<T>(new Dynamics<Cell<T>>(new SimulationPointRunnerB<T>(whenFalse))));

        /// <summary>
        /// Converts the cell with ToDynamics, takes its scalar with ArrayOps.GetScalar and wraps
        /// the result; UnwrapSampleDynamics below does the same with the sample variant.
        /// </summary>
        internal static Dynamics<T> UnwrapDynamics<T>(Cell<T> cell) => new Dynamics<T>(new DynamicsLiftFunction<T>(ArrayOps.GetScalar(ToDynamics(cell))));

        /// <summary>
        /// A dynamics that gives value at every point; ToConstantSampleDynamics below does the same
        /// through the sample variant.
        /// </summary>
        internal static Dynamics<T> ToConstantDynamics<T>(T value) => new Dynamics<T>(new ConstantValueDynamics<T>(value));

        internal static Dynamics<T> UnwrapSampleDynamics<T>(Cell<T> cell) => new Dynamics<T>(new DynamicsLiftSampleFunction<T>(ArrayOps.GetScalar(ToDynamics(cell))));

        internal static Dynamics<T> ToConstantSampleDynamics<T>(T value) => new Dynamics<T>(new ConstantSampleDynamics<T>(value));
    }
}
