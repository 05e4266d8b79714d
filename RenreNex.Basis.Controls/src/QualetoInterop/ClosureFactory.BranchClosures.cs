/*
 * Serializable F# closure objects, each a subclass of FSharpFunc, that move simulation values
 * between levels: functions of a Run (Simulation), functions of a Point (Dynamics and Eventive),
 * and process continuations. Closures that capture a Run-level simulation and are invoked with a
 * Point run it with that point's Run. The branch closures capture two Cell-producing simulations
 * and a condition, which may be a Parameter, a Simulation<bool>, a Dynamics<bool>, a bool or a
 * Block. They either pick a branch themselves or defer to a ClosureFactory.Branch overload on
 * every call. Generic closures without fields expose one static Instance per type argument, which
 * all callers share.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Reflection;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;
namespace QualetoInterop;

public static partial class ClosureFactory
{
    /// <summary>
    /// Lifts a Simulation&lt;Cell&lt;bool&gt;&gt; to Point level. Only the point's Run reaches the
    /// simulation; no other part of the point is passed on.
    /// </summary>
    [Serializable]
    internal sealed class BoolSimulationRunner : FSharpFunc<Point, Cell<bool>>
    {
        /// <summary>
        /// Run-level computation evaluated on every Invoke. Nothing here caches its result.
        /// </summary>
        public Simulation<Cell<bool>> Simulation;

        internal BoolSimulationRunner(Simulation<Cell<bool>> dw)
        {
            Simulation = dw;
        }

        public override Cell<bool> Invoke(Point dw)
        {
            // Invoke is read as an FSharpFunc value and then applied, rather than called as a C#
            // method.
            FSharpFunc<Run, Cell<bool>> dx = Simulation.Invoke;
            Run dy = dw.Run;
            Cell<bool> dz = dx.Invoke(dy);
            return dz;
        }
    }

    /// <summary>
    /// Evaluates Condition at the point to get a Cell&lt;bool&gt;. It turns that cell into a
    /// function over a pair of transacts, applies the function to Branches, and evaluates the
    /// resulting Eventive&lt;bool&gt; at the same point. The chain is rebuilt on every Invoke, so a
    /// condition that changes between points yields a different function each time.
    /// </summary>
    [Serializable]
    internal sealed class EventiveBranchPredicate : FSharpFunc<Point, bool>
    {
        /// <summary>
        /// Passed unchanged as the single argument of the function taken from the condition cell.
        /// This class never reads either item itself.
        /// </summary>
        public Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> Branches;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Eventive<Cell<bool>> Condition;

        internal EventiveBranchPredicate(Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> dw, Eventive<Cell<bool>> dx)
        {
            Branches = dw;
            Condition = dx;
        }

        public override bool Invoke(Point dw)
        {
            FSharpFunc<Point, Cell<bool>> dx = Condition.Invoke;
            Cell<bool> dy = dx.Invoke(dw);
            // ToExpressionPair returns its function inside a Boxed value, and GetScalar takes the
            // function back out before it can be applied.
            Boxed<FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<bool>>> dz = ClosureFactory.ToExpressionPair<bool>(dy);
            FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<bool>> ea = ArrayOps.GetScalar<FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<bool>>>(dz);
            Eventive<bool> eb = ea.Invoke(Branches);
            // The Eventive<bool> obtained from the branches is wrapped in an EventivePredicate.
            // Evaluating it at dw therefore goes through EventivePredicate.Invoke at the same
            // point.
            Eventive<bool> ec = new Eventive<bool>(new EventivePredicate(eb));
            FSharpFunc<Point, bool> ed = ec.Invoke;
            bool ee = ed.Invoke(dw);
            return ee;
        }
    }

    /// <summary>
    /// Point-level predicate that ignores the point and returns the bool captured at construction.
    /// </summary>
    [Serializable]
    internal sealed class ConstantBoolPredicate : FSharpFunc<Point, bool>
    {
        public bool Value;

        internal ConstantBoolPredicate(bool dw)
        {
            Value = dw;
        }

        public override bool Invoke(Point dw)
        {
            bool dx = Value;
            return dx;
        }
    }

    /// <summary>
    /// Evaluates Predicate at the point. It then wraps that bool in an Eventive backed by a
    /// ConstantBoolPredicate and evaluates it again at the same point, so the second step returns
    /// the captured bool whatever point is given.
    /// </summary>
    [Serializable]
    internal sealed class EventivePredicate : FSharpFunc<Point, bool>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Eventive<bool> Predicate;

        internal EventivePredicate(Eventive<bool> dw)
        {
            Predicate = dw;
        }

        public override bool Invoke(Point dw)
        {
            FSharpFunc<Point, bool> dx = Predicate.Invoke;
            bool dy = dx.Invoke(dw);
            // ConstantBoolPredicate.Invoke returns its stored Value for any point, so dy is what
            // is returned for dw.
            Eventive<bool> dz = new Eventive<bool>(new ConstantBoolPredicate(dy));
            FSharpFunc<Point, bool> ea = dz.Invoke;
            bool eb = ea.Invoke(dw);
            return eb;
        }
    }

    /// <summary>
    /// Run-level closure that returns the same Cell&lt;bool&gt; instance for every run.
    /// </summary>
    [Serializable]
    internal sealed class ConstantBoolResult : FSharpFunc<Run, Cell<bool>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Cell<bool> Result;

        internal ConstantBoolResult(Cell<bool> dw)
        {
            Result = dw;
        }

        public override Cell<bool> Invoke(Run dw)
        {
            Cell<bool> dx = Result;
            return dx;
        }
    }

    /// <summary>
    /// Two-argument closure that forwards both cells to ClosureFactory.Apply&lt;T0, T0&gt;.
    /// Deriving from OptimizedClosures lets F# callers pass both arguments in one call instead of
    /// applying them one at a time.
    /// </summary>
    [Serializable]
    internal sealed class ChoiceCombiner<T0> : OptimizedClosures.FSharpFunc<Cell<T0>, Cell<T0>, Cell<T0>>
    {
        internal ChoiceCombiner()
        {
        }

        public override Cell<T0> Invoke(Cell<T0> dw, Cell<T0> dx)
        {
            Cell<T0> dy = ClosureFactory.Apply<T0, T0>(dw, dx);
            return dy;
        }

        /// <summary>
        /// Holds no fields, so a single shared instance per T0 serves every caller.
        /// </summary>
        internal static readonly ChoiceCombiner<T0> Instance = new ChoiceCombiner<T0>();
    }

    /// <summary>
    /// Same shape as ChoiceCombiner, but the second argument is a Cell&lt;int&gt;, forwarded to
    /// ClosureFactory.Apply&lt;T0, int&gt;.
    /// </summary>
    [Serializable]
    internal sealed class ApplyStep<T0> : OptimizedClosures.FSharpFunc<Cell<T0>, Cell<int>, Cell<T0>>
    {
        internal ApplyStep()
        {
        }

        public override Cell<T0> Invoke(Cell<T0> dw, Cell<int> dx)
        {
            Cell<T0> dy = ClosureFactory.Apply<T0, int>(dw, dx);
            return dy;
        }

        internal static readonly ApplyStep<T0> Instance = new ApplyStep<T0>();
    }

    /// <summary>
    /// Converts a Dynamics&lt;T0&gt; to a Simulation&lt;T0&gt; by delegating to
    /// DynamicsModule.RunInStartTime. It keeps no state of its own.
    /// </summary>
    [Serializable]
    internal sealed class DynamicsToSimulation<T0> : FSharpFunc<Dynamics<T0>, Simulation<T0>>
    {
        internal DynamicsToSimulation()
        {
        }

        public override Simulation<T0> Invoke(Dynamics<T0> dw)
        {
            Simulation<T0> dx = DynamicsModule.RunInStartTime<T0>(dw);
            return dx;
        }

        internal static readonly DynamicsToSimulation<T0> Instance = new DynamicsToSimulation<T0>();
    }

    /// <summary>
    /// Ignores the block it receives and returns BlockModule.Never for the same transact and result
    /// types. Any input, including null, gives that block.
    /// </summary>
    [Serializable]
    internal sealed class BlockMapper<T0> : FSharpFunc<Block<Transact<FSharpMap<string, object>>, T0>, Block<Transact<FSharpMap<string, object>>, T0>>
    {
        internal BlockMapper()
        {
        }

        public override Block<Transact<FSharpMap<string, object>>, T0> Invoke(Block<Transact<FSharpMap<string, object>>, T0> dw)
        {
            Block<Transact<FSharpMap<string, object>>, T0> dx = BlockModule.Never<Transact<FSharpMap<string, object>>, T0>();
            return dx;
        }

        internal static readonly BlockMapper<T0> Instance = new BlockMapper<T0>();
    }

    /// <summary>
    /// Applies the captured function to a transact to get an Eventive. It turns that into a
    /// Simulation with EventiveModule.RunInStartTime, then lifts it back to an Eventive through
    /// SimulationRunFunction. The returned Eventive runs the simulation with the Run of whatever
    /// point it is later given.
    /// </summary>
    [Serializable]
    internal sealed class EventiveRunInStartTimeFunction<T0> : OptimizedClosures.FSharpFunc<FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T0>>, Transact<FSharpMap<string, object>>, Eventive<T0>>
    {
        internal EventiveRunInStartTimeFunction()
        {
        }

        public override Eventive<T0> Invoke(FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T0>> dw, Transact<FSharpMap<string, object>> dx)
        {
            Eventive<T0> dy = dw.Invoke(dx);
            Simulation<T0> dz = EventiveModule.RunInStartTime<T0>(dy);
            // SimulationRunFunction uses only dw.Run, so the returned Eventive depends on the
            // point only through its Run.
            Eventive<T0> ea = new Eventive<T0>(new SimulationRunFunction<T0>(dz));
            return ea;
        }

        internal static readonly EventiveRunInStartTimeFunction<T0> Instance = new EventiveRunInStartTimeFunction<T0>();
    }

    /// <summary>
    /// Runs the captured simulation with the Run taken from the given point.
    /// </summary>
    [Serializable]
    internal sealed class SimulationRunFunction<T0> : FSharpFunc<Point, T0>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Simulation<T0> Simulation;

        internal SimulationRunFunction(Simulation<T0> dw)
        {
            Simulation = dw;
        }

        public override T0 Invoke(Point dw)
        {
            FSharpFunc<Run, T0> dx = Simulation.Invoke;
            Run dy = dw.Run;
            T0 dz = dx.Invoke(dy);
            return dz;
        }
    }

    /// <summary>
    /// Same steps as EventiveRunInStartTimeFunction, but the captured function takes the pair of
    /// transacts. The result is lifted through TupleSimulationRunner.
    /// </summary>
    [Serializable]
    internal sealed class PairEventMapper<T0> : OptimizedClosures.FSharpFunc<FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<T0>>, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<T0>>
    {
        internal PairEventMapper()
        {
        }

        public override Eventive<T0> Invoke(FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<T0>> dw, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> dx)
        {
            Eventive<T0> dy = dw.Invoke(dx);
            Simulation<T0> dz = EventiveModule.RunInStartTime<T0>(dy);
            Eventive<T0> ea = new Eventive<T0>(new TupleSimulationRunner<T0>(dz));
            return ea;
        }

        internal static readonly PairEventMapper<T0> Instance = new PairEventMapper<T0>();
    }

    /// <summary>
    /// Behaves like SimulationRunFunction: the simulation is run with the point's Run, and nothing
    /// else from the point is used.
    /// </summary>
    [Serializable]
    internal sealed class TupleSimulationRunner<T0> : FSharpFunc<Point, T0>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Simulation<T0> Simulation;

        internal TupleSimulationRunner(Simulation<T0> dw)
        {
            Simulation = dw;
        }

        public override T0 Invoke(Point dw)
        {
            FSharpFunc<Run, T0> dx = Simulation.Invoke;
            Run dy = dw.Run;
            T0 dz = dx.Invoke(dy);
            return dz;
        }
    }

    /// <summary>
    /// Forwards a Dynamics&lt;T0&gt; to DynamicsModule.Discrete and returns the result. The class
    /// holds no state.
    /// </summary>
    [Serializable]
    internal sealed class DiscreteDynamicsFunction<T0> : FSharpFunc<Dynamics<T0>, Dynamics<T0>>
    {
        internal DiscreteDynamicsFunction()
        {
        }

        public override Dynamics<T0> Invoke(Dynamics<T0> dw)
        {
            Dynamics<T0> dx = DynamicsModule.Discrete<T0>(dw);
            return dx;
        }

        internal static readonly DiscreteDynamicsFunction<T0> Instance = new DiscreteDynamicsFunction<T0>();
    }

    /// <summary>
    /// On each Run, builds a branch simulation from ClosureFactory.Branch using the
    /// Parameter&lt;bool&gt; overload with null as the last argument, then runs it with that same
    /// Run. The branch object is rebuilt on every Invoke rather than kept.
    /// </summary>
    [Serializable]
    internal sealed class ParameterBranchSimulation<T0> : FSharpFunc<Run, Cell<T0>>
    {
        public Simulation<Cell<T0>> WhenTrue;

        public Simulation<Cell<T0>> WhenFalse;

        /// <summary>
        /// Condition handed to ClosureFactory.Branch. This class never reads it directly.
        /// </summary>
        public Parameter<bool> Condition;

        internal ParameterBranchSimulation(Simulation<Cell<T0>> dw, Simulation<Cell<T0>> dx, Parameter<bool> dy)
        {
            WhenTrue = dw;
            WhenFalse = dx;
            Condition = dy;
        }

        public override Cell<T0> Invoke(Run dw)
        {
            Simulation<Cell<T0>> dx = ClosureFactory.Branch<T0>(WhenTrue, WhenFalse, Condition, null);
            FSharpFunc<Run, Cell<T0>> dy = dx.Invoke;
            Cell<T0> dz = dy.Invoke(dw);
            return dz;
        }
    }

    /// <summary>
    /// Reads the parameter's bool value for a given Run by applying its function.
    /// </summary>
    [Serializable]
    internal sealed class ParameterValueReader : FSharpFunc<Run, bool>
    {
        public Parameter<bool> Parameter;

        internal ParameterValueReader(Parameter<bool> dw)
        {
            Parameter = dw;
        }

        public override bool Invoke(Run dw)
        {
            FSharpFunc<Run, bool> dx = Parameter.Invoke;
            bool dy = dx.Invoke(dw);
            return dy;
        }
    }

    /// <summary>
    /// Evaluates Selector with the Run first, then runs only the chosen branch with the same Run:
    /// true picks WhenTrue, false picks WhenFalse. The other branch is not invoked for that Run.
    /// </summary>
    [Serializable]
    internal sealed class SwitchBranchSimulation<T0> : FSharpFunc<Run, Cell<T0>>
    {
        public Simulation<Cell<T0>> WhenTrue;

        public Simulation<Cell<T0>> WhenFalse;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Simulation<bool> Selector;

        internal SwitchBranchSimulation(Simulation<Cell<T0>> dw, Simulation<Cell<T0>> dx, Simulation<bool> dy)
        {
            WhenTrue = dw;
            WhenFalse = dx;
            Selector = dy;
        }

        public override Cell<T0> Invoke(Run dw)
        {
            FSharpFunc<Run, bool> dx = Selector.Invoke;
            bool dy = dx.Invoke(dw);
            Simulation<Cell<T0>> dz;
            // Only one branch's simulation is called per Invoke, so side effects of the unchosen
            // branch do not happen for this run.
            if (dy)
            {
                dz = WhenTrue;
            }
            else
            {
                dz = WhenFalse;
            }

            FSharpFunc<Run, Cell<T0>> ea = dz.Invoke;
            Cell<T0> eb = ea.Invoke(dw);
            return eb;
        }
    }

    /// <summary>
    /// Condition is a Simulation&lt;bool&gt; here, not a Parameter. Each Invoke builds the branch
    /// through the ClosureFactory.Branch overload for a Simulation&lt;bool&gt; with null as the
    /// last argument, then runs it with the same Run.
    /// </summary>
    [Serializable]
    internal sealed class ParameterSwitchSimulation<T0> : FSharpFunc<Run, Cell<T0>>
    {
        public Simulation<Cell<T0>> WhenTrue;

        public Simulation<Cell<T0>> WhenFalse;

        public Simulation<bool> Condition;

        internal ParameterSwitchSimulation(Simulation<Cell<T0>> dw, Simulation<Cell<T0>> dx, Simulation<bool> dy)
        {
            WhenTrue = dw;
            WhenFalse = dx;
            Condition = dy;
        }

        public override Cell<T0> Invoke(Run dw)
        {
            Simulation<Cell<T0>> dx = ClosureFactory.Branch<T0>(WhenTrue, WhenFalse, Condition, null);
            FSharpFunc<Run, Cell<T0>> dy = dx.Invoke;
            Cell<T0> dz = dy.Invoke(dw);
            return dz;
        }
    }

    /// <summary>
    /// Same selection as SwitchBranchSimulation: Selector is run with the Run, then only WhenTrue
    /// (for true) or WhenFalse (for false) is run.
    /// </summary>
    [Serializable]
    internal sealed class ConditionalBranchSimulation<T0> : FSharpFunc<Run, Cell<T0>>
    {
        public Simulation<Cell<T0>> WhenTrue;

        public Simulation<Cell<T0>> WhenFalse;

        public Simulation<bool> Selector;

        internal ConditionalBranchSimulation(Simulation<Cell<T0>> dw, Simulation<Cell<T0>> dx, Simulation<bool> dy)
        {
            WhenTrue = dw;
            WhenFalse = dx;
            Selector = dy;
        }

        public override Cell<T0> Invoke(Run dw)
        {
            FSharpFunc<Run, bool> dx = Selector.Invoke;
            bool dy = dx.Invoke(dw);
            Simulation<Cell<T0>> dz;
            if (dy)
            {
                dz = WhenTrue;
            }
            else
            {
                dz = WhenFalse;
            }

            FSharpFunc<Run, Cell<T0>> ea = dz.Invoke;
            Cell<T0> eb = ea.Invoke(dw);
            return eb;
        }
    }

    /// <summary>
    /// At each point, builds a Dynamics&lt;T0&gt; from ClosureFactory.Branch with the
    /// Dynamics&lt;bool&gt; selector and null as the last argument, then evaluates it at that same
    /// point.
    /// </summary>
    [Serializable]
    internal sealed class DynamicsConditionalValue<T0> : FSharpFunc<Point, T0>
    {
        public Simulation<Cell<T0>> WhenTrue;

        public Simulation<Cell<T0>> WhenFalse;

        public Dynamics<bool> Selector;

        internal DynamicsConditionalValue(Simulation<Cell<T0>> dw, Simulation<Cell<T0>> dx, Dynamics<bool> dy)
        {
            WhenTrue = dw;
            WhenFalse = dx;
            Selector = dy;
        }

        public override T0 Invoke(Point dw)
        {
            Dynamics<T0> dx = ClosureFactory.Branch<T0>(WhenTrue, WhenFalse, Selector, null);
            FSharpFunc<Point, T0> dy = dx.Invoke;
            T0 dz = dy.Invoke(dw);
            return dz;
        }
    }

    /// <summary>
    /// Samples Condition at the point first and passes the resulting bool to the
    /// ClosureFactory.Branch overload that takes a plain bool. The condition is evaluated once per
    /// Invoke, at dw, before the branch dynamics exists.
    /// </summary>
    [Serializable]
    internal sealed class DynamicsConditionalSelector<T0> : FSharpFunc<Point, T0>
    {
        public Simulation<Cell<T0>> WhenTrue;

        public Simulation<Cell<T0>> WhenFalse;

        public Dynamics<bool> Condition;

        internal DynamicsConditionalSelector(Simulation<Cell<T0>> dw, Simulation<Cell<T0>> dx, Dynamics<bool> dy)
        {
            WhenTrue = dw;
            WhenFalse = dx;
            Condition = dy;
        }

        public override T0 Invoke(Point dw)
        {
            FSharpFunc<Point, bool> dx = Condition.Invoke;
            bool dy = dx.Invoke(dw);
            // The chosen Dynamics is evaluated at the same dw that produced the condition, so
            // condition and value come from one point.
            Dynamics<T0> dz = ClosureFactory.Branch<T0>(WhenTrue, WhenFalse, dy);
            FSharpFunc<Point, T0> ea = dz.Invoke;
            T0 eb = ea.Invoke(dw);
            return eb;
        }
    }

    /// <summary>
    /// Runs the captured simulation with the point's Run and returns the resulting cell.
    /// </summary>
    [Serializable]
    internal sealed class SimulationPointRunner<T0> : FSharpFunc<Point, Cell<T0>>
    {
        public Simulation<Cell<T0>> Simulation;

        internal SimulationPointRunner(Simulation<Cell<T0>> dw)
        {
            Simulation = dw;
        }

        public override Cell<T0> Invoke(Point dw)
        {
            FSharpFunc<Run, Cell<T0>> dx = Simulation.Invoke;
            Run dy = dw.Run;
            Cell<T0> dz = dx.Invoke(dy);
            return dz;
        }
    }

    /// <summary>
    /// Evaluates Dynamics at the point to get a cell. UnwrapDynamics turns that cell into a
    /// Dynamics&lt;T0&gt;, which is then evaluated at the same point, so both evaluations see one
    /// dw.
    /// </summary>
    [Serializable]
    internal sealed class DynamicsUnwrapFunction<T0> : FSharpFunc<Point, T0>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Dynamics<Cell<T0>> Dynamics;

        internal DynamicsUnwrapFunction(Dynamics<Cell<T0>> dw)
        {
            Dynamics = dw;
        }

        public override T0 Invoke(Point dw)
        {
            FSharpFunc<Point, Cell<T0>> dx = Dynamics.Invoke;
            Cell<T0> dy = dx.Invoke(dw);
            Dynamics<T0> dz = ClosureFactory.UnwrapDynamics<T0>(dy);
            FSharpFunc<Point, T0> ea = dz.Invoke;
            T0 eb = ea.Invoke(dw);
            return eb;
        }
    }

    /// <summary>
    /// Dynamics-level constant: returns Value for every point.
    /// </summary>
    [Serializable]
    internal sealed class ConstantValueDynamics<T0> : FSharpFunc<Point, T0>
    {
        public T0 Value;

        internal ConstantValueDynamics(T0 dw)
        {
            Value = dw;
        }

        public override T0 Invoke(Point dw)
        {
            T0 dx = Value;
            return dx;
        }
    }

    /// <summary>
    /// Evaluates Dynamics at the point, builds a constant dynamics from the value with
    /// ToConstantDynamics, and evaluates that at the same point.
    /// </summary>
    [Serializable]
    internal sealed class DynamicsLiftFunction<T0> : FSharpFunc<Point, T0>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Dynamics<T0> Dynamics;

        internal DynamicsLiftFunction(Dynamics<T0> dw)
        {
            Dynamics = dw;
        }

        public override T0 Invoke(Point dw)
        {
            FSharpFunc<Point, T0> dx = Dynamics.Invoke;
            T0 dy = dx.Invoke(dw);
            Dynamics<T0> dz = ClosureFactory.ToConstantDynamics<T0>(dy);
            FSharpFunc<Point, T0> ea = dz.Invoke;
            T0 eb = ea.Invoke(dw);
            return eb;
        }
    }

    /// <summary>
    /// Same behavior as SimulationPointRunner: the simulation is run with the point's Run only.
    /// </summary>
    [Serializable]
    internal sealed class SimulationPointRunnerB<T0> : FSharpFunc<Point, Cell<T0>>
    {
        public Simulation<Cell<T0>> Simulation;

        internal SimulationPointRunnerB(Simulation<Cell<T0>> dw)
        {
            Simulation = dw;
        }

        public override Cell<T0> Invoke(Point dw)
        {
            FSharpFunc<Run, Cell<T0>> dx = Simulation.Invoke;
            Run dy = dw.Run;
            Cell<T0> dz = dx.Invoke(dy);
            return dz;
        }
    }

    /// <summary>
    /// Same two-step evaluation as DynamicsUnwrapFunction, but the cell is turned into a dynamics
    /// with UnwrapSampleDynamics.
    /// </summary>
    [Serializable]
    internal sealed class DynamicsUnwrapSampleFunction<T0> : FSharpFunc<Point, T0>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Dynamics<Cell<T0>> Dynamics;

        internal DynamicsUnwrapSampleFunction(Dynamics<Cell<T0>> dw)
        {
            Dynamics = dw;
        }

        public override T0 Invoke(Point dw)
        {
            FSharpFunc<Point, Cell<T0>> dx = Dynamics.Invoke;
            Cell<T0> dy = dx.Invoke(dw);
            Dynamics<T0> dz = ClosureFactory.UnwrapSampleDynamics<T0>(dy);
            FSharpFunc<Point, T0> ea = dz.Invoke;
            T0 eb = ea.Invoke(dw);
            return eb;
        }
    }

    /// <summary>
    /// Returns the captured Value for any point, like ConstantValueDynamics.
    /// </summary>
    [Serializable]
    internal sealed class ConstantSampleDynamics<T0> : FSharpFunc<Point, T0>
    {
        public T0 Value;

        internal ConstantSampleDynamics(T0 dw)
        {
            Value = dw;
        }

        public override T0 Invoke(Point dw)
        {
            T0 dx = Value;
            return dx;
        }
    }

    /// <summary>
    /// Same steps as DynamicsLiftFunction, but the intermediate constant comes from
    /// ToConstantSampleDynamics.
    /// </summary>
    [Serializable]
    internal sealed class DynamicsLiftSampleFunction<T0> : FSharpFunc<Point, T0>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Dynamics<T0> Dynamics;

        internal DynamicsLiftSampleFunction(Dynamics<T0> dw)
        {
            Dynamics = dw;
        }

        public override T0 Invoke(Point dw)
        {
            FSharpFunc<Point, T0> dx = Dynamics.Invoke;
            T0 dy = dx.Invoke(dw);
            Dynamics<T0> dz = ClosureFactory.ToConstantSampleDynamics<T0>(dy);
            FSharpFunc<Point, T0> ea = dz.Invoke;
            T0 eb = ea.Invoke(dw);
            return eb;
        }
    }

    /// <summary>
    /// Generic form of ConstantBoolResult: every Run gets the same captured cell.
    /// </summary>
    [Serializable]
    internal sealed class ConstantSimulationResult<T0> : FSharpFunc<Run, Cell<T0>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Cell<T0> Result;

        internal ConstantSimulationResult(Cell<T0> dw)
        {
            Result = dw;
        }

        public override Cell<T0> Invoke(Run dw)
        {
            Cell<T0> dx = Result;
            return dx;
        }
    }

    /// <summary>
    /// Process entry taking a transact, process id, continuation parameters and point. If
    /// cancellation is active on the continuation's process id, it clears it and calls the
    /// cancellation continuation at the point without building a branch. Otherwise it builds a Proc
    /// from ClosureFactory.Branch with Guard and the transact, and runs it with the remaining three
    /// items.
    /// </summary>
    [Serializable]
    internal sealed class BlockFromParameter<T0> : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<T0>, Point>, Unit>
    {
        public Simulation<Cell<T0>> WhenTrue;

        public Simulation<Cell<T0>> WhenFalse;

        /// <summary>
        /// Bool-yielding block passed to ClosureFactory.Branch together with the incoming transact
        /// on every non-cancelled call.
        /// </summary>
        public Block<Transact<FSharpMap<string, object>>, bool> Guard;

        internal BlockFromParameter(Simulation<Cell<T0>> dw, Simulation<Cell<T0>> dx, Block<Transact<FSharpMap<string, object>>, bool> dy)
        {
            WhenTrue = dw;
            WhenFalse = dx;
            Guard = dy;
        }

        public override Unit Invoke(Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<T0>, Point> dw)
        {
            Transact<FSharpMap<string, object>> dx = dw.Item1;
            ProcId dy = dw.Item2;
            ContParams<T0> dz = dw.Item3;
            Point ea = dw.Item4;
            // Checked before the branch is built, so a cancelled process never evaluates Guard or
            // either branch.
            if (dz.Aux.Id.CancellationActivated)
            {
                // The flag is cleared before CCont runs, so the cancellation continuation sees
                // cancellation deactivated.
                dz.Aux.Id.DeactivateCancellation();
                // F# represents the unit value as null, so null is passed as the Unit argument
                // alongside the point.
                Unit eb = FSharpFunc<Unit, Point>.InvokeFast<Unit>(dz.Aux.CCont, null, ea);
                return eb;
            }

            Proc<T0> ec = ClosureFactory.Branch<T0>(WhenTrue, WhenFalse, Guard, dx);
            FSharpFunc<Tuple<ProcId, ContParams<T0>, Point>, Unit> ed = ec.Invoke;
            // The transact is consumed by ClosureFactory.Branch, and only the process id,
            // continuation parameters and point are passed on to the built Proc.
            Unit ee = ed.Invoke(new Tuple<ProcId, ContParams<T0>, Point>(dy, dz, ea));
            return ee;
        }
    }

    [Serializable]
    internal sealed partial class ProcessStateHolder<T0> : FSharpFunc<Tuple<ProcId, ContParams<T0>, Point>, Unit>
    {
        /// <summary>
        /// Cell-producing simulation, typed like WhenTrue in BlockFromParameter.
        /// </summary>
        public Simulation<Cell<T0>> First;

        /// <summary>
        /// Second cell-producing simulation, of the same type as First.
        /// </summary>
        public Simulation<Cell<T0>> Second;

        /// <summary>
        /// Block yielding a bool over transacts, of the same type as BlockFromParameter.Guard.
        /// </summary>
        public Block<Transact<FSharpMap<string, object>>, bool> Block;

        /// <summary>
        /// Transact held alongside the block, of the type BlockFromParameter passes to
        /// ClosureFactory.Branch.
        /// </summary>
        public Transact<FSharpMap<string, object>> Input;
    }
}
