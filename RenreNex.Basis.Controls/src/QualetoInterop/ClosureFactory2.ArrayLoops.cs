/*
 * Builds closures that evaluate computations against either a Run (Simulation values) or a Point
 * (Dynamics values), each one an FSharpFunc whose Invoke does the work. The same shapes appear on
 * both sides: constants that ignore their argument, sequencers that run a unit step and then
 * return a second step's result, and nested loops that walk Results arrays from Array4 down to
 * single computations. Every loop level passes the same Combiner, Accumulator and Flag down
 * unchanged, so all leaves of one walk share one pair of FSharpRef cells. The leaf closures, and
 * the Array5 and Ref closures, call ClosureFactory2.Build or BuildDynamics when Invoke runs and at
 * once invoke what it returns with the same Run or Point.
 */
namespace QualetoInterop;

public static partial class ClosureFactory2
{
    /// <summary>
    /// Runs one unit Parameter for its effect and then a second Parameter for the value, both
    /// against the same Run; the first result is Unit and is thrown away, so the first step matters
    /// only for what it does.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ParameterSequence<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, T0>
    {
        /// <summary>
        /// Never-browsable only keeps this field out of debugger watch windows; runtime and
        /// serialization behavior do not change.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Parameter<global::Microsoft.FSharp.Core.Unit> ActionParameter;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Parameter<T0> ValueParameter;

        /// <summary>
        /// DebuggerNonUserCode makes the debugger step over this constructor, which does nothing
        /// but store its arguments.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ParameterSequence(global::Simulation.Qualeto.Parameter<global::Microsoft.FSharp.Core.Unit> actionParameter, global::Simulation.Qualeto.Parameter<T0> valueParameter)
        {
            this.ActionParameter = actionParameter;
            this.ValueParameter = valueParameter;
        }

        /// <summary>
        /// The order is fixed: the action finishes before the value is computed, so whatever the
        /// action does through the run has already happened when ValueParameter is evaluated.
        /// </summary>
        public override T0 Invoke(global::Simulation.Qualeto.Run run)
        {
            // Invoke on the Parameter yields a Run-taking function; its Unit result is not kept.
            this.ActionParameter.Invoke.Invoke(run);
            // If the action throws, this line is never reached and no value is produced.
            return this.ValueParameter.Invoke.Invoke(run);
        }
    }

    /// <summary>
    /// Lifts a fixed value into a Run-taking function whose every call returns the stored Value.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ConstantRun<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, T0>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public T0 Value;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ConstantRun(T0 value)
        {
            this.Value = value;
        }

        /// <summary>
        /// The run argument is never read here, so the result is the same for any run passed in.
        /// </summary>
        public override T0 Invoke(global::Simulation.Qualeto.Run run)
        {
            // For a reference type T0, every caller receives the same instance, not a copy.
            return this.Value;
        }
    }

    /// <summary>
    /// Defers all work to ClosureFactory2.Build: nothing is built at construction, and each Invoke
    /// builds a computation and invokes it once.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Array5Computation<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, T0>
    {
        /// <summary>
        /// Curried two-argument function: Combiner.Invoke(a) returns a function that takes b and
        /// yields the combined T0.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T0, T0>> Combiner;
        /// <summary>
        /// The five-level Results array, handed to Build whole on each call instead of being walked
        /// here.
        /// </summary>
        public global::Simulation.Qualeto.Results.Array5<global::Simulation.Qualeto.Simulation<T0>> Computations;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal Array5Computation(global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T0, T0>> combiner, global::Simulation.Qualeto.Results.Array5<global::Simulation.Qualeto.Simulation<T0>> computations)
        {
            this.Combiner = combiner;
            this.Computations = computations;
        }

        public override T0 Invoke(global::Simulation.Qualeto.Run run)
        {
            // Built again on every Invoke rather than kept in a field, so two calls with different
            // runs each get their own built computation.
            var computation = ClosureFactory2.Build<T0>(this.Combiner, this.Computations, null);
            // The built computation is invoked with the same run this closure received.
            return computation.Invoke.Invoke(run);
        }
    }

    /// <summary>
    /// Outermost walk over Simulation arrays: each Array4 item's Array goes to a new Array3Loop,
    /// then Array2Loop, Array1Loop and SimulationLoop, and finally one SimulationThenApply per
    /// single Simulation. With one Array4 item that nests a single Array3, Array2 and Array1 whose
    /// Array lists three simulations, exactly three SimulationThenApply calls run, in that order.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Array4Loop<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::Microsoft.FSharp.Core.Unit>
    {
        public global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T0, T0>> Combiner;
        /// <summary>
        /// Shared FSharpRef cell: the same instance goes to every nested loop and leaf, so a change
        /// to its contents made while handling one item is seen while handling the next.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpRef<T0> Accumulator;
        /// <summary>
        /// Also shared by reference down the whole walk; code in this file only passes it along to
        /// Build and never reads it.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpRef<bool> Flag;

        /// <summary>
        /// Enumerated afresh on every Invoke, so a lazily produced sequence is evaluated again each
        /// time the closure runs.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::System.Collections.Generic.IEnumerable<global::Simulation.Qualeto.Results.Array4<global::Simulation.Qualeto.Simulation<T0>>> Items;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal Array4Loop(global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T0, T0>> combiner, global::Microsoft.FSharp.Core.FSharpRef<T0> accumulator, global::Microsoft.FSharp.Core.FSharpRef<bool> flag, global::System.Collections.Generic.IEnumerable<global::Simulation.Qualeto.Results.Array4<global::Simulation.Qualeto.Simulation<T0>>> items)
        {
            this.Combiner = combiner;
            this.Accumulator = accumulator;
            this.Flag = flag;
            this.Items = items;
        }
        /// <summary>
        /// With an empty Items the loop body never runs and this level leaves both shared cells as
        /// they were.
        /// </summary>
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::Simulation.Qualeto.Run run)
        {
            // The arrays are gone through in order, each one level deeper, on the same accumulator.
            foreach (var item in this.Items)
            {
                // A new Array3Loop is made per item per call; it holds only references to the
                // shared Combiner and cells.
                new Array3Loop<T0>(this.Combiner, this.Accumulator, this.Flag, item.Array).Invoke(run);
            }
            // F# represents unit as null, so returning null is the Unit result and callers must
            // not dereference it.
            return null;
        }
    }

    /// <summary>
    /// Passes the accumulator and flag cells, not their current contents, to Build each time it is
    /// invoked, so Build sees whatever the cells hold at that moment.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RefComputation<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, T0>
    {
        public global::Microsoft.FSharp.Core.FSharpRef<T0> Accumulator;
        public global::Microsoft.FSharp.Core.FSharpRef<bool> Flag;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal RefComputation(global::Microsoft.FSharp.Core.FSharpRef<T0> accumulator, global::Microsoft.FSharp.Core.FSharpRef<bool> flag)
        {
            this.Accumulator = accumulator;
            this.Flag = flag;
        }

        public override T0 Invoke(global::Simulation.Qualeto.Run run)
        {
            // Build is called at Invoke time, not at construction, so it can run after loops
            // sharing these cells have finished.
            var computation = ClosureFactory2.Build<T0>(this.Accumulator, this.Flag, null);
            // The built computation receives the same run that was passed to this closure.
            return computation.Invoke.Invoke(run);
        }
    }

    /// <summary>
    /// Same action-then-value shape as ParameterSequence, but over two Simulation values; only the
    /// second result is returned.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SimulationThen<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, T0>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit> Action;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Simulation<T0> Next;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal SimulationThen(global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit> action, global::Simulation.Qualeto.Simulation<T0> next)
        {
            this.Action = action;
            this.Next = next;
        }

        /// <summary>
        /// Both steps receive the same run; if Action throws, Next is never evaluated.
        /// </summary>
        public override T0 Invoke(global::Simulation.Qualeto.Run run)
        {
            this.Action.Invoke.Invoke(run);
            return this.Next.Invoke.Invoke(run);
        }
    }

    /// <summary>
    /// Second level of the Simulation walk: each Array3's Array becomes the item list of a new
    /// Array2Loop.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Array3Loop<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::Microsoft.FSharp.Core.Unit>
    {
        public global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T0, T0>> Combiner;
        public global::Microsoft.FSharp.Core.FSharpRef<T0> Accumulator;
        public global::Microsoft.FSharp.Core.FSharpRef<bool> Flag;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::System.Collections.Generic.IEnumerable<global::Simulation.Qualeto.Results.Array3<global::Simulation.Qualeto.Simulation<T0>>> Items;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal Array3Loop(global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T0, T0>> combiner, global::Microsoft.FSharp.Core.FSharpRef<T0> accumulator, global::Microsoft.FSharp.Core.FSharpRef<bool> flag, global::System.Collections.Generic.IEnumerable<global::Simulation.Qualeto.Results.Array3<global::Simulation.Qualeto.Simulation<T0>>> items)
        {
            this.Combiner = combiner;
            this.Accumulator = accumulator;
            this.Flag = flag;
            this.Items = items;
        }
        /// <summary>
        /// Each item's whole subtree is finished before the next item starts, so the walk is
        /// depth-first in sequence order.
        /// </summary>
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::Simulation.Qualeto.Run run)
        {
            // The arrays are gone through in order, each one level deeper, on the same accumulator.
            foreach (var item in this.Items)
            {
                new Array2Loop<T0>(this.Combiner, this.Accumulator, this.Flag, item.Array).Invoke(run);
            }
            return null;
        }
    }

    /// <summary>
    /// Third level: each Array2's Array feeds a new Array1Loop, with Combiner, Accumulator and Flag
    /// passed through unchanged.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Array2Loop<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::Microsoft.FSharp.Core.Unit>
    {
        public global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T0, T0>> Combiner;
        public global::Microsoft.FSharp.Core.FSharpRef<T0> Accumulator;
        public global::Microsoft.FSharp.Core.FSharpRef<bool> Flag;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::System.Collections.Generic.IEnumerable<global::Simulation.Qualeto.Results.Array2<global::Simulation.Qualeto.Simulation<T0>>> Items;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal Array2Loop(global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T0, T0>> combiner, global::Microsoft.FSharp.Core.FSharpRef<T0> accumulator, global::Microsoft.FSharp.Core.FSharpRef<bool> flag, global::System.Collections.Generic.IEnumerable<global::Simulation.Qualeto.Results.Array2<global::Simulation.Qualeto.Simulation<T0>>> items)
        {
            this.Combiner = combiner;
            this.Accumulator = accumulator;
            this.Flag = flag;
            this.Items = items;
        }
        /// <summary>
        /// The loop depth matches the array depth, so adding a level of nesting means adding a loop
        /// class like this one.
        /// </summary>
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::Simulation.Qualeto.Run run)
        {
            // The arrays are gone through in order, each one level deeper, on the same accumulator.
            foreach (var item in this.Items)
            {
                new Array1Loop<T0>(this.Combiner, this.Accumulator, this.Flag, item.Array).Invoke(run);
            }
            return null;
        }
    }

    /// <summary>
    /// Last array level: each Array1's Array is the plain sequence of Simulation values given to
    /// SimulationLoop.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Array1Loop<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::Microsoft.FSharp.Core.Unit>
    {
        public global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T0, T0>> Combiner;
        public global::Microsoft.FSharp.Core.FSharpRef<T0> Accumulator;
        public global::Microsoft.FSharp.Core.FSharpRef<bool> Flag;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::System.Collections.Generic.IEnumerable<global::Simulation.Qualeto.Results.Array1<global::Simulation.Qualeto.Simulation<T0>>> Items;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal Array1Loop(global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T0, T0>> combiner, global::Microsoft.FSharp.Core.FSharpRef<T0> accumulator, global::Microsoft.FSharp.Core.FSharpRef<bool> flag, global::System.Collections.Generic.IEnumerable<global::Simulation.Qualeto.Results.Array1<global::Simulation.Qualeto.Simulation<T0>>> items)
        {
            this.Combiner = combiner;
            this.Accumulator = accumulator;
            this.Flag = flag;
            this.Items = items;
        }
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::Simulation.Qualeto.Run run)
        {
            // The arrays are gone through in order, each one level deeper, on the same accumulator.
            foreach (var item in this.Items)
            {
                new SimulationLoop<T0>(this.Combiner, this.Accumulator, this.Flag, item.Array).Invoke(run);
            }
            return null;
        }
    }

    /// <summary>
    /// Visits single Simulation values in sequence order and hands each one, with the shared cells,
    /// to a new SimulationThenApply.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SimulationLoop<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::Microsoft.FSharp.Core.Unit>
    {
        public global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T0, T0>> Combiner;
        public global::Microsoft.FSharp.Core.FSharpRef<T0> Accumulator;
        public global::Microsoft.FSharp.Core.FSharpRef<bool> Flag;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::System.Collections.Generic.IEnumerable<global::Simulation.Qualeto.Simulation<T0>> Items;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal SimulationLoop(global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T0, T0>> combiner, global::Microsoft.FSharp.Core.FSharpRef<T0> accumulator, global::Microsoft.FSharp.Core.FSharpRef<bool> flag, global::System.Collections.Generic.IEnumerable<global::Simulation.Qualeto.Simulation<T0>> items)
        {
            this.Combiner = combiner;
            this.Accumulator = accumulator;
            this.Flag = flag;
            this.Items = items;
        }
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::Simulation.Qualeto.Run run)
        {
            foreach (var item in this.Items)
            {
                // Each leaf runs to completion before the next starts, so later items act on
                // whatever earlier ones left in the shared cells.
                new SimulationThenApply<T0>(this.Combiner, this.Accumulator, this.Flag, item).Invoke(run);
            }
            return null;
        }
    }

    /// <summary>
    /// Leaf step of the Simulation walk: evaluates one Simulation at the run, then hands that
    /// value, Combiner and the shared cells to Build and invokes the result with the same run.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SimulationThenApply<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::Microsoft.FSharp.Core.Unit>
    {
        public global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T0, T0>> Combiner;

        public global::Microsoft.FSharp.Core.FSharpRef<T0> Accumulator;

        public global::Microsoft.FSharp.Core.FSharpRef<bool> Flag;

        /// <summary>
        /// One computation whose value at the run becomes the input passed to Build.
        /// </summary>
        public global::Simulation.Qualeto.Simulation<T0> Source;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal SimulationThenApply(global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T0, T0>> combiner, global::Microsoft.FSharp.Core.FSharpRef<T0> accumulator, global::Microsoft.FSharp.Core.FSharpRef<bool> flag, global::Simulation.Qualeto.Simulation<T0> source)
        {
            this.Combiner = combiner;
            this.Accumulator = accumulator;
            this.Flag = flag;
            this.Source = source;
        }

        public override global::Microsoft.FSharp.Core.Unit Invoke(global::Simulation.Qualeto.Run run)
        {
            // Source is evaluated first and once per Invoke; Build receives its value, not the
            // Simulation itself.
            T0 value = Source.Invoke.Invoke(run);
            var computation = ClosureFactory2.Build<T0>(this.Combiner, this.Accumulator, this.Flag, value);
            // The built computation's Unit result is returned as this closure's result.
            return computation.Invoke.Invoke(run);
        }
    }

    /// <summary>
    /// Turns a single FSharpRef into a Run-taking function by calling Build with it on every
    /// Invoke; unlike RefComputation, no flag cell is involved.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RefRead<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, T0>
    {
        public global::Microsoft.FSharp.Core.FSharpRef<T0> Reference;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal RefRead(global::Microsoft.FSharp.Core.FSharpRef<T0> reference)
        {
            this.Reference = reference;
        }

        public override T0 Invoke(global::Simulation.Qualeto.Run run)
        {
            // The cell itself is passed, so Build can see any change made to its contents before
            // this call.
            var computation = ClosureFactory2.Build<T0>(this.Reference, null);
            return computation.Invoke.Invoke(run);
        }
    }

    /// <summary>
    /// Same shape as SimulationThen: a unit Simulation followed by a value Simulation on one run,
    /// returning only the second result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SimulationSequence<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, T0>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit> Action;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Simulation<T0> Next;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal SimulationSequence(global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit> action, global::Simulation.Qualeto.Simulation<T0> next)
        {
            this.Action = action;
            this.Next = next;
        }

        public override T0 Invoke(global::Simulation.Qualeto.Run run)
        {
            // The action runs first; its Unit result is dropped, and an exception here stops Next
            // from running.
            this.Action.Invoke.Invoke(run);
            return this.Next.Invoke.Invoke(run);
        }
    }

    /// <summary>
    /// Run-side constant: Invoke ignores the run and returns Value as stored at construction.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ConstantSimulation<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, T0>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public T0 Value;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ConstantSimulation(T0 value)
        {
            this.Value = value;
        }

        public override T0 Invoke(global::Simulation.Qualeto.Run run)
        {
            return this.Value;
        }
    }

    /// <summary>
    /// Point-side counterpart of Array5Computation; it still calls Build, not BuildDynamics, and
    /// invokes the returned computation with the point.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Array5Dynamics<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, T0>
    {
        public global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T0, T0>> Combiner;
        public global::Simulation.Qualeto.Results.Array5<global::Simulation.Qualeto.Dynamics<T0>> Computations;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal Array5Dynamics(global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T0, T0>> combiner, global::Simulation.Qualeto.Results.Array5<global::Simulation.Qualeto.Dynamics<T0>> computations)
        {
            this.Combiner = combiner;
            this.Computations = computations;
        }

        public override T0 Invoke(global::Simulation.Qualeto.Point point)
        {
            var computation = ClosureFactory2.Build<T0>(this.Combiner, this.Computations, null);
            // The same point that reached this closure is passed on unchanged.
            return computation.Invoke.Invoke(point);
        }
    }

    /// <summary>
    /// Outermost walk over Dynamics arrays, mirroring Array4Loop with a Point instead of a Run:
    /// Array3DynamicsLoop, Array2DynamicsLoop, Array1DynamicsLoop and DynamicsLoop follow, ending
    /// in one DynamicsThenApply per single Dynamics.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Array4DynamicsLoop<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>
    {
        public global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T0, T0>> Combiner;
        public global::Microsoft.FSharp.Core.FSharpRef<T0> Accumulator;
        public global::Microsoft.FSharp.Core.FSharpRef<bool> Flag;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::System.Collections.Generic.IEnumerable<global::Simulation.Qualeto.Results.Array4<global::Simulation.Qualeto.Dynamics<T0>>> Items;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal Array4DynamicsLoop(global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T0, T0>> combiner, global::Microsoft.FSharp.Core.FSharpRef<T0> accumulator, global::Microsoft.FSharp.Core.FSharpRef<bool> flag, global::System.Collections.Generic.IEnumerable<global::Simulation.Qualeto.Results.Array4<global::Simulation.Qualeto.Dynamics<T0>>> items)
        {
            this.Combiner = combiner;
            this.Accumulator = accumulator;
            this.Flag = flag;
            this.Items = items;
        }
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::Simulation.Qualeto.Point point)
        {
            // The arrays are gone through in order, each one level deeper, on the same accumulator.
            foreach (var item in this.Items)
            {
                // Every level below receives the same point, so all leaves of one walk are
                // evaluated at a single point.
                new Array3DynamicsLoop<T0>(this.Combiner, this.Accumulator, this.Flag, item.Array).Invoke(point);
            }
            return null;
        }
    }

    /// <summary>
    /// Point-side counterpart of RefComputation, passing the reference and flag cells to
    /// BuildDynamics on each call.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RefDynamics<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, T0>
    {
        public global::Microsoft.FSharp.Core.FSharpRef<T0> Reference;
        public global::Microsoft.FSharp.Core.FSharpRef<bool> Flag;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal RefDynamics(global::Microsoft.FSharp.Core.FSharpRef<T0> reference, global::Microsoft.FSharp.Core.FSharpRef<bool> flag)
        {
            this.Reference = reference;
            this.Flag = flag;
        }

        public override T0 Invoke(global::Simulation.Qualeto.Point point)
        {
            // Built at Invoke time, so the cells are handed over as they stand when this point is
            // evaluated.
            var computation = ClosureFactory2.BuildDynamics<T0>(this.Reference, this.Flag, null);
            return computation.Invoke.Invoke(point);
        }
    }

    /// <summary>
    /// Runs a unit Dynamics and then a value Dynamics at the same point, returning only the second
    /// result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DynamicsSequence<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, T0>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Dynamics<global::Microsoft.FSharp.Core.Unit> Action;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Dynamics<T0> Next;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal DynamicsSequence(global::Simulation.Qualeto.Dynamics<global::Microsoft.FSharp.Core.Unit> action, global::Simulation.Qualeto.Dynamics<T0> next)
        {
            this.Action = action;
            this.Next = next;
        }

        public override T0 Invoke(global::Simulation.Qualeto.Point point)
        {
            // Must come first: the value step is evaluated only after this step has run at the
            // point.
            this.Action.Invoke.Invoke(point);
            return this.Next.Invoke.Invoke(point);
        }
    }

    /// <summary>
    /// Second level of the Dynamics walk: each Array3's Array becomes the item list of a new
    /// Array2DynamicsLoop.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Array3DynamicsLoop<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>
    {
        public global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T0, T0>> Combiner;
        public global::Microsoft.FSharp.Core.FSharpRef<T0> Accumulator;
        public global::Microsoft.FSharp.Core.FSharpRef<bool> Flag;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::System.Collections.Generic.IEnumerable<global::Simulation.Qualeto.Results.Array3<global::Simulation.Qualeto.Dynamics<T0>>> Items;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal Array3DynamicsLoop(global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T0, T0>> combiner, global::Microsoft.FSharp.Core.FSharpRef<T0> accumulator, global::Microsoft.FSharp.Core.FSharpRef<bool> flag, global::System.Collections.Generic.IEnumerable<global::Simulation.Qualeto.Results.Array3<global::Simulation.Qualeto.Dynamics<T0>>> items)
        {
            this.Combiner = combiner;
            this.Accumulator = accumulator;
            this.Flag = flag;
            this.Items = items;
        }
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::Simulation.Qualeto.Point point)
        {
            // The arrays are gone through in order, each one level deeper, on the same accumulator.
            foreach (var item in this.Items)
            {
                new Array2DynamicsLoop<T0>(this.Combiner, this.Accumulator, this.Flag, item.Array).Invoke(point);
            }
            return null;
        }
    }

    /// <summary>
    /// Third level: each Array2's Array feeds a new Array1DynamicsLoop, with the shared cells
    /// passed through.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Array2DynamicsLoop<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>
    {
        public global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T0, T0>> Combiner;
        public global::Microsoft.FSharp.Core.FSharpRef<T0> Accumulator;
        public global::Microsoft.FSharp.Core.FSharpRef<bool> Flag;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::System.Collections.Generic.IEnumerable<global::Simulation.Qualeto.Results.Array2<global::Simulation.Qualeto.Dynamics<T0>>> Items;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal Array2DynamicsLoop(global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T0, T0>> combiner, global::Microsoft.FSharp.Core.FSharpRef<T0> accumulator, global::Microsoft.FSharp.Core.FSharpRef<bool> flag, global::System.Collections.Generic.IEnumerable<global::Simulation.Qualeto.Results.Array2<global::Simulation.Qualeto.Dynamics<T0>>> items)
        {
            this.Combiner = combiner;
            this.Accumulator = accumulator;
            this.Flag = flag;
            this.Items = items;
        }
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::Simulation.Qualeto.Point point)
        {
            // The arrays are gone through in order, each one level deeper, on the same accumulator.
            foreach (var item in this.Items)
            {
                new Array1DynamicsLoop<T0>(this.Combiner, this.Accumulator, this.Flag, item.Array).Invoke(point);
            }
            return null;
        }
    }

    /// <summary>
    /// Last array level: each Array1's Array is the plain sequence of Dynamics values given to
    /// DynamicsLoop.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Array1DynamicsLoop<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>
    {
        public global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T0, T0>> Combiner;
        public global::Microsoft.FSharp.Core.FSharpRef<T0> Accumulator;
        public global::Microsoft.FSharp.Core.FSharpRef<bool> Flag;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::System.Collections.Generic.IEnumerable<global::Simulation.Qualeto.Results.Array1<global::Simulation.Qualeto.Dynamics<T0>>> Items;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal Array1DynamicsLoop(global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T0, T0>> combiner, global::Microsoft.FSharp.Core.FSharpRef<T0> accumulator, global::Microsoft.FSharp.Core.FSharpRef<bool> flag, global::System.Collections.Generic.IEnumerable<global::Simulation.Qualeto.Results.Array1<global::Simulation.Qualeto.Dynamics<T0>>> items)
        {
            this.Combiner = combiner;
            this.Accumulator = accumulator;
            this.Flag = flag;
            this.Items = items;
        }
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::Simulation.Qualeto.Point point)
        {
            // The arrays are gone through in order, each one level deeper, on the same accumulator.
            foreach (var item in this.Items)
            {
                // An empty Array here adds no leaf calls, and the walk moves straight to the next
                // item.
                new DynamicsLoop<T0>(this.Combiner, this.Accumulator, this.Flag, item.Array).Invoke(point);
            }
            return null;
        }
    }

    /// <summary>
    /// Visits single Dynamics values in sequence order and hands each one, with the shared cells,
    /// to a new DynamicsThenApply.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DynamicsLoop<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>
    {
        public global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T0, T0>> Combiner;
        public global::Microsoft.FSharp.Core.FSharpRef<T0> Accumulator;
        public global::Microsoft.FSharp.Core.FSharpRef<bool> Flag;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::System.Collections.Generic.IEnumerable<global::Simulation.Qualeto.Dynamics<T0>> Items;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal DynamicsLoop(global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T0, T0>> combiner, global::Microsoft.FSharp.Core.FSharpRef<T0> accumulator, global::Microsoft.FSharp.Core.FSharpRef<bool> flag, global::System.Collections.Generic.IEnumerable<global::Simulation.Qualeto.Dynamics<T0>> items)
        {
            this.Combiner = combiner;
            this.Accumulator = accumulator;
            this.Flag = flag;
            this.Items = items;
        }
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::Simulation.Qualeto.Point point)
        {
            foreach (var item in this.Items)
            {
                // Leaves run one after another, so each sees what earlier leaves left in
                // Accumulator and Flag.
                new DynamicsThenApply<T0>(this.Combiner, this.Accumulator, this.Flag, item).Invoke(point);
            }
            return null;
        }
    }

    /// <summary>
    /// Leaf step of the Dynamics walk: evaluates one Dynamics at the point, then hands that value,
    /// Combiner and the shared cells to BuildDynamics and invokes the result at the same point.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DynamicsThenApply<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>
    {
        public global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T0, T0>> Combiner;
        public global::Microsoft.FSharp.Core.FSharpRef<T0> Accumulator;
        public global::Microsoft.FSharp.Core.FSharpRef<bool> Flag;
        public global::Simulation.Qualeto.Dynamics<T0> Source;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal DynamicsThenApply(global::Microsoft.FSharp.Core.FSharpFunc<T0, global::Microsoft.FSharp.Core.FSharpFunc<T0, T0>> combiner, global::Microsoft.FSharp.Core.FSharpRef<T0> accumulator, global::Microsoft.FSharp.Core.FSharpRef<bool> flag, global::Simulation.Qualeto.Dynamics<T0> source)
        {
            this.Combiner = combiner;
            this.Accumulator = accumulator;
            this.Flag = flag;
            this.Source = source;
        }

        public override global::Microsoft.FSharp.Core.Unit Invoke(global::Simulation.Qualeto.Point point)
        {
            // Evaluated before BuildDynamics is called, so this value is fixed before the built
            // computation runs.
            T0 value = Source.Invoke.Invoke(point);
            var computation = ClosureFactory2.BuildDynamics<T0>(this.Combiner, this.Accumulator, this.Flag, value);
            // The built computation's Unit result becomes this closure's result.
            return computation.Invoke.Invoke(point);
        }
    }

    /// <summary>
    /// Point-side counterpart of RefRead: a single reference cell passed to BuildDynamics on each
    /// call.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RefDynamic<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, T0>
    {
        public global::Microsoft.FSharp.Core.FSharpRef<T0> Reference;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal RefDynamic(global::Microsoft.FSharp.Core.FSharpRef<T0> reference)
        {
            this.Reference = reference;
        }

        public override T0 Invoke(global::Simulation.Qualeto.Point point)
        {
            var computation = ClosureFactory2.BuildDynamics<T0>(this.Reference, null);
            return computation.Invoke.Invoke(point);
        }
    }

    /// <summary>
    /// Same shape as DynamicsSequence: the unit Dynamics runs first at the point, then Next
    /// supplies the returned value.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DynamicsThenValue<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, T0>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Dynamics<global::Microsoft.FSharp.Core.Unit> Action;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Simulation.Qualeto.Dynamics<T0> Next;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal DynamicsThenValue(global::Simulation.Qualeto.Dynamics<global::Microsoft.FSharp.Core.Unit> action, global::Simulation.Qualeto.Dynamics<T0> next)
        {
            this.Action = action;
            this.Next = next;
        }

        public override T0 Invoke(global::Simulation.Qualeto.Point point)
        {
            this.Action.Invoke.Invoke(point);
            // If Action throws, Next is never evaluated and no value is returned.
            return this.Next.Invoke.Invoke(point);
        }
    }

    /// <summary>
    /// Point-side constant: Invoke ignores the point and returns Value as stored at construction.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ConstantDynamics<T0> : global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Point, T0>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public T0 Value;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ConstantDynamics(T0 value)
        {
            this.Value = value;
        }

        public override T0 Invoke(global::Simulation.Qualeto.Point point)
        {
            // The same stored Value is returned for every point, including repeated calls.
            return this.Value;
        }
    }
}
