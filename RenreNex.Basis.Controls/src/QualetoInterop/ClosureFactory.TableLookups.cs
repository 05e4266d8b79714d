/*
 * Turns table lookups and two-way branches into F# function objects that the simulation library
 * can call. ConstantBox and ConstantBoxAlt return a fixed cell for any run. The TableLookup and
 * TableStepwise classes wrap Table.Lookup or Table.LookupStepwise as double-to-double functions,
 * and the Map variants apply those functions to the output of a transact mapper through
 * EventiveModule.Map. Branching starts at PairEventFromParameter, which builds a PairSwitch.
 * PairSwitch turns the predicate into a PairBranch, and PairBranch reads the boolean at a point,
 * runs First or Second through a runner and a dispatcher, then runs the result at that same point.
 * ConditionalBranch follows the same route for a single transact.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop;

public static partial class ClosureFactory
{
    /// <summary>
    /// Lifts a fixed cell into a function of a run. The run argument is never read, so every
    /// invocation yields the same Value.
    /// </summary>
    [Serializable]
    internal sealed class ConstantBox<T0> : FSharpFunc<Run, Cell<T0>>
    {
        /// <summary>
        /// The cell returned by Invoke. It is a public mutable field, so assigning a new cell
        /// changes what later invocations return.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Cell<T0> Value;

        [DebuggerHidden]
        internal ConstantBox(Cell<T0> value)
        {
            Value = value;
        }

        [DebuggerHidden]
        public override Cell<T0> Invoke(Run run)
        {
            return Value;
        }
    }

    /// <summary>
    /// Curried step of the pair branch. Given a transact pair, it returns an eventive that chooses
    /// between First and Second only when it is run, not when this Invoke is called.
    /// </summary>
    [Serializable]
    internal sealed class PairEventFromParameter<T0> : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<T0>>
    {
        public Simulation<Cell<T0>> First;

        public Simulation<Cell<T0>> Second;

        /// <summary>
        /// Applied later in PairSwitch to the same pair that is handed onward. A true result
        /// selects First and a false result selects Second.
        /// </summary>
        public FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<bool>> Predicate;

        [DebuggerHidden]
        internal PairEventFromParameter(Simulation<Cell<T0>> first, Simulation<Cell<T0>> second, FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<bool>> predicate)
        {
            First = first;
            Second = second;
            Predicate = predicate;
        }

        [DebuggerHidden]
        public override Eventive<T0> Invoke(Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> pair)
        {
            // Only the four references are stored here. The predicate, the simulations and the
            // pair are not evaluated until the eventive is run at a point.
            return new Eventive<T0>(new PairSwitch<T0>(First, Second, Predicate, pair));
        }
    }

    /// <summary>
    /// Runs the stored simulation with the run taken from the point, so the cell depends only on
    /// point.Run. PairBranch uses it on the true path.
    /// </summary>
    [Serializable]
    internal sealed class ThenSimulationRunner<T0> : FSharpFunc<Point, Cell<T0>>
    {
        public Simulation<Cell<T0>> Source;

        [DebuggerHidden]
        internal ThenSimulationRunner(Simulation<Cell<T0>> source)
        {
            Source = source;
        }

        [DebuggerHidden]
        public override Cell<T0> Invoke(Point point)
        {
            return Source.Invoke.Invoke(point.Run);
        }
    }

    /// <summary>
    /// Evaluates a branch at one point in a fixed order. First it runs Upstream to get a cell. Then
    /// it turns that cell into a function of the transact pair through ToExpressionPair and
    /// ArrayOps.GetScalar, applies that function to Pair, and runs the resulting eventive. The
    /// steps cannot be reordered, because the function to apply exists only once Upstream has
    /// produced its cell.
    /// </summary>
    [Serializable]
    internal sealed class PairTransactDispatcher<T0> : FSharpFunc<Point, T0>
    {
        public Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> Pair;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Eventive<Cell<T0>> Upstream;

        [DebuggerHidden]
        internal PairTransactDispatcher(Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> pair, Eventive<Cell<T0>> upstream)
        {
            Pair = pair;
            Upstream = upstream;
        }

        [DebuggerHidden]
        public override T0 Invoke(Point point)
        {
            // Upstream is run at the same point that the final eventive is later run at, so both
            // steps see one consistent point.
            Cell<T0> outcome = Upstream.Invoke.Invoke(point);
            Eventive<T0> result;
            Boxed<FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<T0>>> deferred = ToExpressionPair<T0>(outcome);
            // The extracted function is applied to the whole stored pair, not to either transact
            // on its own.
            result = ArrayOps.GetScalar<FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<T0>>>(deferred).Invoke(Pair);
            return result.Invoke.Invoke(point);
        }
    }

    /// <summary>
    /// Behaves the same as ThenSimulationRunner: it runs Source at point.Run. PairBranch builds
    /// this one on the false path.
    /// </summary>
    [Serializable]
    internal sealed class AltSimulationRunner<T0> : FSharpFunc<Point, Cell<T0>>
    {
        public Simulation<Cell<T0>> Source;

        [DebuggerHidden]
        internal AltSimulationRunner(Simulation<Cell<T0>> source)
        {
            Source = source;
        }

        [DebuggerHidden]
        public override Cell<T0> Invoke(Point point)
        {
            return Source.Invoke.Invoke(point.Run);
        }
    }

    /// <summary>
    /// Repeats the steps of PairTransactDispatcher. PairBranch creates it on the false path, paired
    /// with an upstream from AltSimulationRunner.
    /// </summary>
    [Serializable]
    internal sealed class ElsePairTransactDispatcher<T0> : FSharpFunc<Point, T0>
    {
        public Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> Pair;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Eventive<Cell<T0>> Upstream;

        [DebuggerHidden]
        internal ElsePairTransactDispatcher(Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> pair, Eventive<Cell<T0>> upstream)
        {
            Pair = pair;
            Upstream = upstream;
        }

        [DebuggerHidden]
        public override T0 Invoke(Point point)
        {
            // As on the true path, the upstream cell must be obtained before ToExpressionPair can
            // produce the function that is applied to Pair.
            Cell<T0> outcome = Upstream.Invoke.Invoke(point);
            Eventive<T0> result;
            Boxed<FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<T0>>> deferred = ToExpressionPair<T0>(outcome);
            result = ArrayOps.GetScalar<FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<T0>>>(deferred).Invoke(Pair);
            return result.Invoke.Invoke(point);
        }
    }

    /// <summary>
    /// Same contract as ConstantBox: the run is ignored and the stored cell is returned unchanged.
    /// </summary>
    [Serializable]
    internal sealed class ConstantBoxAlt<T0> : FSharpFunc<Run, Cell<T0>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Cell<T0> Value;

        [DebuggerHidden]
        internal ConstantBoxAlt(Cell<T0> value)
        {
            Value = value;
        }

        [DebuggerHidden]
        public override Cell<T0> Invoke(Run run)
        {
            return Value;
        }
    }

    /// <summary>
    /// Exposes Table.Lookup as an F# function from double to double, so it can be passed wherever
    /// the library expects a closure. The table is read from the field on each call.
    /// </summary>
    [Serializable]
    internal sealed class TableLookupFunc : FSharpFunc<double, double>
    {
        public Table Table;

        [DebuggerHidden]
        internal TableLookupFunc(Table table)
        {
            Table = table;
        }

        [DebuggerHidden]
        public override double Invoke(double value)
        {
            // The result is whatever Table.Lookup returns for this value. Out-of-range and edge
            // handling belong to that method, not to this wrapper.
            return Table.Lookup(value);
        }
    }

    /// <summary>
    /// Same behaviour as TableLookupFunc: it forwards each value to Table.Lookup.
    /// </summary>
    [Serializable]
    internal sealed class TableLookupFuncB : FSharpFunc<double, double>
    {
        public Table Table;

        [DebuggerHidden]
        internal TableLookupFuncB(Table table)
        {
            Table = table;
        }

        [DebuggerHidden]
        public override double Invoke(double value)
        {
            return Table.Lookup(value);
        }
    }

    /// <summary>
    /// Same behaviour as TableLookupFunc: it forwards each value to Table.Lookup.
    /// </summary>
    [Serializable]
    internal sealed class TableLookupFuncC : FSharpFunc<double, double>
    {
        public Table Table;

        [DebuggerHidden]
        internal TableLookupFuncC(Table table)
        {
            Table = table;
        }

        [DebuggerHidden]
        public override double Invoke(double value)
        {
            return Table.Lookup(value);
        }
    }

    /// <summary>
    /// Same behaviour as TableLookupFunc: it forwards each value to Table.Lookup.
    /// </summary>
    [Serializable]
    internal sealed class TableLookupFuncD : FSharpFunc<double, double>
    {
        public Table Table;

        [DebuggerHidden]
        internal TableLookupFuncD(Table table)
        {
            Table = table;
        }

        [DebuggerHidden]
        public override double Invoke(double value)
        {
            return Table.Lookup(value);
        }
    }

    /// <summary>
    /// Builds an eventive double for one transact. Mapper supplies the raw eventive, and
    /// EventiveModule.Map passes its value through Table.Lookup. For example, if Mapper's eventive
    /// yields 3.0, the returned eventive yields Table.Lookup(3.0).
    /// </summary>
    [Serializable]
    internal sealed class TableMapTransact : FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<double>>
    {
        public Table Table;

        public FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<double>> Mapper;

        [DebuggerHidden]
        internal TableMapTransact(Table table, FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<double>> mapper)
        {
            Table = table;
            Mapper = mapper;
        }

        [DebuggerHidden]
        public override Eventive<double> Invoke(Transact<FSharpMap<string, object>> transact)
        {
            // A new TableLookupMapped is created on every Invoke, but each one holds the same
            // Table field value.
            return EventiveModule.Map<double, double>(new TableLookupMapped(Table), Mapper.Invoke(transact));
        }
    }

    /// <summary>
    /// The lookup function that TableMapTransact hands to EventiveModule.Map. It forwards each
    /// value to Table.Lookup.
    /// </summary>
    [Serializable]
    internal sealed class TableLookupMapped : FSharpFunc<double, double>
    {
        public Table Table;

        [DebuggerHidden]
        internal TableLookupMapped(Table table)
        {
            Table = table;
        }

        [DebuggerHidden]
        public override double Invoke(double value)
        {
            return Table.Lookup(value);
        }
    }

    /// <summary>
    /// Pair counterpart of TableMapTransact. Mapper takes both transacts together, and its double
    /// result is passed through Table.Lookup.
    /// </summary>
    [Serializable]
    internal sealed class TableMapPair : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<double>>
    {
        public Table Table;

        public FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<double>> Mapper;

        [DebuggerHidden]
        internal TableMapPair(Table table, FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<double>> mapper)
        {
            Table = table;
            Mapper = mapper;
        }

        [DebuggerHidden]
        public override Eventive<double> Invoke(Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> pair)
        {
            // For example, if Mapper applied to the pair yields 2.5, the returned eventive yields
            // Table.Lookup(2.5).
            return EventiveModule.Map<double, double>(new TableLookupMappedPair(Table), Mapper.Invoke(pair));
        }
    }

    /// <summary>
    /// The lookup function used by TableMapPair. It forwards each value to Table.Lookup.
    /// </summary>
    [Serializable]
    internal sealed class TableLookupMappedPair : FSharpFunc<double, double>
    {
        public Table Table;

        [DebuggerHidden]
        internal TableLookupMappedPair(Table table)
        {
            Table = table;
        }

        [DebuggerHidden]
        public override double Invoke(double value)
        {
            return Table.Lookup(value);
        }
    }

    /// <summary>
    /// Same shape as TableLookupFunc, but it calls Table.LookupStepwise instead of Table.Lookup.
    /// </summary>
    [Serializable]
    internal sealed class TableStepwiseFunc : FSharpFunc<double, double>
    {
        public Table Table;

        [DebuggerHidden]
        internal TableStepwiseFunc(Table table)
        {
            Table = table;
        }

        [DebuggerHidden]
        public override double Invoke(double value)
        {
            return Table.LookupStepwise(value);
        }
    }

    /// <summary>
    /// Same behaviour as TableStepwiseFunc: it forwards each value to Table.LookupStepwise.
    /// </summary>
    [Serializable]
    internal sealed class TableStepwiseFuncB : FSharpFunc<double, double>
    {
        public Table Table;

        [DebuggerHidden]
        internal TableStepwiseFuncB(Table table)
        {
            Table = table;
        }

        [DebuggerHidden]
        public override double Invoke(double value)
        {
            return Table.LookupStepwise(value);
        }
    }

    /// <summary>
    /// Same behaviour as TableStepwiseFunc: it forwards each value to Table.LookupStepwise.
    /// </summary>
    [Serializable]
    internal sealed class TableStepwiseFuncC : FSharpFunc<double, double>
    {
        public Table Table;

        [DebuggerHidden]
        internal TableStepwiseFuncC(Table table)
        {
            Table = table;
        }

        [DebuggerHidden]
        public override double Invoke(double value)
        {
            return Table.LookupStepwise(value);
        }
    }

    /// <summary>
    /// Same behaviour as TableStepwiseFunc: it forwards each value to Table.LookupStepwise.
    /// </summary>
    [Serializable]
    internal sealed class TableStepwiseFuncD : FSharpFunc<double, double>
    {
        public Table Table;

        [DebuggerHidden]
        internal TableStepwiseFuncD(Table table)
        {
            Table = table;
        }

        [DebuggerHidden]
        public override double Invoke(double value)
        {
            return Table.LookupStepwise(value);
        }
    }

    /// <summary>
    /// Stepwise counterpart of TableMapTransact. Mapper's eventive result is passed through
    /// Table.LookupStepwise instead of Table.Lookup.
    /// </summary>
    [Serializable]
    internal sealed class TableStepwiseMapTransact : FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<double>>
    {
        public Table Table;

        public FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<double>> Mapper;

        [DebuggerHidden]
        internal TableStepwiseMapTransact(Table table, FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<double>> mapper)
        {
            Table = table;
            Mapper = mapper;
        }

        [DebuggerHidden]
        public override Eventive<double> Invoke(Transact<FSharpMap<string, object>> transact)
        {
            // For example, if Mapper's eventive yields 4.0, the returned eventive yields
            // Table.LookupStepwise(4.0).
            return EventiveModule.Map<double, double>(new TableStepwiseMapped(Table), Mapper.Invoke(transact));
        }
    }

    /// <summary>
    /// The stepwise function that TableStepwiseMapTransact hands to EventiveModule.Map.
    /// </summary>
    [Serializable]
    internal sealed class TableStepwiseMapped : FSharpFunc<double, double>
    {
        public Table Table;

        [DebuggerHidden]
        internal TableStepwiseMapped(Table table)
        {
            Table = table;
        }

        [DebuggerHidden]
        public override double Invoke(double value)
        {
            return Table.LookupStepwise(value);
        }
    }

    [Serializable]
    internal sealed partial class TableLookupMapper : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<double>>
    {
        /// <summary>
        /// Table whose lookup is applied to the values produced by Mapper.
        /// </summary>
        public Table LookupTable;

        /// <summary>
        /// Maps a transact pair to an eventive double, in the same form as the Mapper of
        /// TableMapPair.
        /// </summary>
        public FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<double>> Mapper;

        [DebuggerHidden]
        internal TableLookupMapper(Table table, FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<double>> mapper)
        {
            LookupTable = table;
            Mapper = mapper;
        }
    }

    internal sealed partial class ConditionalBranch<T0> : FSharpFunc<Point, T0>
    {
        /// <summary>
        /// Reads Condition at the point first, then builds only the branch it selects. On true,
        /// First runs through SimulationRunner and TransactDispatcher. On false, Second runs
        /// through the Else classes. The other simulation is not run in that call. Because the
        /// branch is rebuilt on every Invoke, a condition that changes from one point to the next
        /// switches branches.
        /// </summary>
        [DebuggerHidden]
        public override T0 Invoke(Point point)
        {
            bool condition = Condition.Invoke.Invoke(point);
            Eventive<T0> result;
            Eventive<Cell<T0>> upstream;
            Eventive<T0> branch;
            if (condition)
            {
                upstream = new Eventive<Cell<T0>>(new SimulationRunner<T0>(First));
                branch = new Eventive<T0>(new TransactDispatcher<T0>(Input, upstream));
            }
            else
            {
                upstream = new Eventive<Cell<T0>>(new ElseSimulationRunner<T0>(Second));
                branch = new Eventive<T0>(new ElseTransactDispatcher<T0>(Input, upstream));
            }
            result = branch;
            // The chosen branch runs at the same point at which the condition was read.
            return result.Invoke.Invoke(point);
        }
    }

    /// <summary>
    /// Runs the stored simulation at point.Run. ConditionalBranch uses it on the true path.
    /// </summary>
    [Serializable]
    internal sealed class SimulationRunner<T0> : FSharpFunc<Point, Cell<T0>>
    {
        public Simulation<Cell<T0>> Source;

        [DebuggerHidden]
        internal SimulationRunner(Simulation<Cell<T0>> source)
        {
            Source = source;
        }

        [DebuggerHidden]
        public override Cell<T0> Invoke(Point point)
        {
            return Source.Invoke.Invoke(point.Run);
        }
    }

    /// <summary>
    /// Single-transact form of PairTransactDispatcher. It runs Upstream for a cell, converts the
    /// cell with ToExpression and ArrayOps.GetScalar, applies the result to Transact, and runs that
    /// eventive at the same point.
    /// </summary>
    [Serializable]
    internal sealed class TransactDispatcher<T0> : FSharpFunc<Point, T0>
    {
        public Transact<FSharpMap<string, object>> Transact;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Eventive<Cell<T0>> Upstream;

        [DebuggerHidden]
        internal TransactDispatcher(Transact<FSharpMap<string, object>> transact, Eventive<Cell<T0>> upstream)
        {
            Transact = transact;
            Upstream = upstream;
        }

        [DebuggerHidden]
        public override T0 Invoke(Point point)
        {
            Cell<T0> outcome = Upstream.Invoke.Invoke(point);
            Eventive<T0> result;
            // The conversion needs the cell from Upstream, which is why Upstream must be run
            // before this step.
            Boxed<FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T0>>> deferred = ToExpression<T0>(outcome);
            result = ArrayOps.GetScalar<FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T0>>>(deferred).Invoke(Transact);
            return result.Invoke.Invoke(point);
        }
    }

    /// <summary>
    /// Same as SimulationRunner, but ConditionalBranch builds it on the false path for Second.
    /// </summary>
    [Serializable]
    internal sealed class ElseSimulationRunner<T0> : FSharpFunc<Point, Cell<T0>>
    {
        public Simulation<Cell<T0>> Source;

        [DebuggerHidden]
        internal ElseSimulationRunner(Simulation<Cell<T0>> source)
        {
            Source = source;
        }

        [DebuggerHidden]
        public override Cell<T0> Invoke(Point point)
        {
            return Source.Invoke.Invoke(point.Run);
        }
    }

    /// <summary>
    /// Mirrors TransactDispatcher for the false path of ConditionalBranch.
    /// </summary>
    [Serializable]
    internal sealed class ElseTransactDispatcher<T0> : FSharpFunc<Point, T0>
    {
        public Transact<FSharpMap<string, object>> Transact;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Eventive<Cell<T0>> Upstream;

        [DebuggerHidden]
        internal ElseTransactDispatcher(Transact<FSharpMap<string, object>> transact, Eventive<Cell<T0>> upstream)
        {
            Transact = transact;
            Upstream = upstream;
        }

        [DebuggerHidden]
        public override T0 Invoke(Point point)
        {
            // The upstream cell comes first here too. The function applied to Transact is derived
            // from it.
            Cell<T0> outcome = Upstream.Invoke.Invoke(point);
            Eventive<T0> result;
            Boxed<FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T0>>> deferred = ToExpression<T0>(outcome);
            result = ArrayOps.GetScalar<FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T0>>>(deferred).Invoke(Transact);
            return result.Invoke.Invoke(point);
        }
    }

    /// <summary>
    /// Holds everything PairBranch needs and produces the condition eventive from the predicate at
    /// run time.
    /// </summary>
    [Serializable]
    internal sealed class PairSwitch<T0> : FSharpFunc<Point, T0>
    {
        public Simulation<Cell<T0>> First;

        public Simulation<Cell<T0>> Second;

        public FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<bool>> Predicate;

        public Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> Pair;

        [DebuggerHidden]
        internal PairSwitch(Simulation<Cell<T0>> first, Simulation<Cell<T0>> second, FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<bool>> predicate, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> pair)
        {
            First = first;
            Second = second;
            Predicate = predicate;
            Pair = pair;
        }

        [DebuggerHidden]
        public override T0 Invoke(Point point)
        {
            Eventive<T0> result;
            // Predicate is applied to Pair afresh on each Invoke, so every call gets its own
            // condition eventive.
            Eventive<bool> condition = Predicate.Invoke(Pair);
            result = new Eventive<T0>(new PairBranch<T0>(First, Second, Pair, condition));
            // PairBranch runs at the same point that this switch was invoked with.
            return result.Invoke.Invoke(point);
        }
    }

    /// <summary>
    /// Evaluates the condition eventive at a point and picks between First and Second for the
    /// stored pair.
    /// </summary>
    [Serializable]
    internal sealed class PairBranch<T0> : FSharpFunc<Point, T0>
    {
        public Simulation<Cell<T0>> First;

        public Simulation<Cell<T0>> Second;

        public Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> Pair;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Eventive<bool> Condition;

        [DebuggerHidden]
        internal PairBranch(Simulation<Cell<T0>> first, Simulation<Cell<T0>> second, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> pair, Eventive<bool> condition)
        {
            First = first;
            Second = second;
            Pair = pair;
            Condition = condition;
        }

        [DebuggerHidden]
        public override T0 Invoke(Point point)
        {
            // The condition is read before either simulation is touched. Only the chosen branch's
            // runner and dispatcher are created and run.
            bool condition = Condition.Invoke.Invoke(point);
            Eventive<T0> result;
            Eventive<Cell<T0>> upstream;
            Eventive<T0> branch;
            if (condition)
            {
                upstream = new Eventive<Cell<T0>>(new ThenSimulationRunner<T0>(First));
                branch = new Eventive<T0>(new PairTransactDispatcher<T0>(Pair, upstream));
            }
            else
            {
                upstream = new Eventive<Cell<T0>>(new AltSimulationRunner<T0>(Second));
                branch = new Eventive<T0>(new ElsePairTransactDispatcher<T0>(Pair, upstream));
            }
            result = branch;
            // The chosen dispatcher runs at the same point at which the condition was read, so the
            // decision and the result refer to one point.
            return result.Invoke.Invoke(point);
        }
    }
}
