/*
 * Builds the continuation-passing closures that run a nested five-level collection of blocks on
 * one input and fold their results with a curried combiner, plus small helpers that sequence two
 * processes, return a value or read a ref cell. BlockStartClosure creates two ref cells, an
 * accumulator and a done flag, and shares them with a chain of For loop bodies (Array4ForLoop down
 * to Array1ForLoop, then BlockRunClosure). That chain is bound to a final RefCellPair step that
 * reports the folded value. Each block's process is started by ProcResumeClosure, whose
 * RunLoopStateClosure continuation stores the value and resumes the loop. Most closures that take
 * a process id and continuation parameters first look for a pending cancellation, clear it and
 * jump to the cancel continuation.
 */
namespace QualetoInterop {
    public static partial class ClosureFactory2 {
        /// <summary>
        /// Takes the input together with the process id, continuation parameters and point in one
        /// tuple, so the input arrives at start time instead of being captured; the process to run
        /// is obtained from A on each call.
        /// </summary>
        internal sealed class BlockProcStarter<T, TInput> : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<TInput, Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<T>, Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit> {
            /// <summary>
            /// Passed unchanged to A together with Blocks on every invocation.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.FSharpFunc<T, T>> Combiner;
            public Simulation.Qualeto.Results.Array5<Simulation.Qualeto.Blocks.Block<TInput, T>> Blocks;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal BlockProcStarter(Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.FSharpFunc<T, T>> combiner, Simulation.Qualeto.Results.Array5<Simulation.Qualeto.Blocks.Block<TInput, T>> blocks) {
                this.Combiner = combiner;
                this.Blocks = blocks;
            }
            public override Microsoft.FSharp.Core.Unit Invoke(System.Tuple<TInput, Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<T>, Simulation.Qualeto.Point> args) {
                TInput input = args.Item1;
                Simulation.Qualeto.ProcId id = args.Item2;
                Simulation.Qualeto.ContParams<T> parameters = args.Item3;
                Simulation.Qualeto.Point point = args.Item4;
                // A pending cancellation is consumed here: the flag is cleared and the cancel
                // continuation CCont receives unit, so A is not called and nothing is run.
                if (parameters.Aux.Id.CancellationActivated) {
                    parameters.Aux.Id.DeactivateCancellation();
                    return (Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Simulation.Qualeto.Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(parameters.Aux.CCont, null, point));
                } else {
                    // A is called on every invocation with this call's input and the stored
                    // combiner and blocks.
                    Simulation.Qualeto.Proc<T> process = A<T, TInput>(this.Combiner, this.Blocks, input);
                    // The process continues with the caller's id, parameters and point, so its
                    // result, errors and cancellation go to the caller's continuations.
                    return process.Invoke.Invoke(new System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<T>, Simulation.Qualeto.Point>(id, parameters, point));
                }
            }
        }
        /// <summary>
        /// Start function for the folded-block process with the input already captured in Value;
        /// each invocation creates its own accumulator cells and loop, so repeated starts do not
        /// share fold state.
        /// </summary>
        internal sealed class BlockStartClosure<T, TInput> : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<T>, Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit> {
            /// <summary>
            /// Curried binary function; the fold calls it as Combiner(accumulated, next), so the
            /// older result is always the left argument.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.FSharpFunc<T, T>> Combiner;
            public Simulation.Qualeto.Results.Array5<Simulation.Qualeto.Blocks.Block<TInput, T>> Blocks;
            /// <summary>
            /// Input handed to every block through the loop closures, where it is stored as Key.
            /// </summary>
            public TInput Value;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal BlockStartClosure(Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.FSharpFunc<T, T>> combiner, Simulation.Qualeto.Results.Array5<Simulation.Qualeto.Blocks.Block<TInput, T>> blocks, TInput value) {
                this.Combiner = combiner;
                this.Blocks = blocks;
                this.Value = value;
            }
            /// <summary>
            /// Runs the blocks one after another on the value; the first result starts the state and each
            /// later one is merged into it by the Combiner.
            /// </summary>
            public override Microsoft.FSharp.Core.Unit Invoke(System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<T>, Simulation.Qualeto.Point> args) {
                // Placeholder seed only: the first block result replaces it instead of being
                // combined with it, so the combiner needs no identity element and default(T) is
                // never passed to it.
                Microsoft.FSharp.Core.FSharpRef<T> accumulator = new Microsoft.FSharp.Core.FSharpRef<T>(default(T));
                // Becomes true once the first block result is stored; RefCellPair reads it to tell
                // an empty traversal from a finished one.
                Microsoft.FSharp.Core.FSharpRef<bool> done = new Microsoft.FSharp.Core.FSharpRef<bool>(false);
                // Outer level of five nested For loops: each Array4 in Blocks.Array is handed to
                // Array4ForLoop, which loops over its Array3 items, and so on down to single
                // blocks; all levels share the same accumulator and done cells.
                Simulation.Qualeto.Proc<Microsoft.FSharp.Core.Unit> loop = Simulation.Qualeto.ProcWorkflow.proc.For<Simulation.Qualeto.Results.Array4<Simulation.Qualeto.Blocks.Block<TInput, T>>>(this.Blocks.Array, new Array4ForLoop<T, TInput>(this.Combiner, this.Value, accumulator, done));
                // Sequences the loop before the read step: ProcBindClosure runs loop with a unit
                // continuation that then starts RefCellPair with this call's parameters, so the
                // folded value reaches the caller's Cont. Example with combiner (+) and blocks
                // returning 3, 5 and 2: the accumulator goes 3, 8, 10 and 10 is delivered.
                Simulation.Qualeto.Proc<T> process = new Simulation.Qualeto.Proc<T>(new ProcBindClosure<T>(loop, new Simulation.Qualeto.Proc<T>(new RefCellPair<T>(accumulator, done))));
                return process.Invoke.Invoke(args);
            }
        }
        /// <summary>
        /// Body of the outermost loop: given one Array4 it returns a process that loops over that
        /// element's Array3 items with Array3ForLoop, forwarding combiner, key and both shared
        /// cells unchanged.
        /// </summary>
        internal sealed class Array4ForLoop<T, TInput> : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Results.Array4<Simulation.Qualeto.Blocks.Block<TInput, T>>, Simulation.Qualeto.Proc<Microsoft.FSharp.Core.Unit>> {
            public Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.FSharpFunc<T, T>> Combiner;
            public TInput Key;
            /// <summary>
            /// Shared with BlockStartClosure and every inner loop level; in this code its contents
            /// are written only by RunLoopStateClosure.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpRef<T> Accumulator;
            public Microsoft.FSharp.Core.FSharpRef<bool> Done;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal Array4ForLoop(Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.FSharpFunc<T, T>> combiner, TInput key, Microsoft.FSharp.Core.FSharpRef<T> accumulator, Microsoft.FSharp.Core.FSharpRef<bool> done) {
                this.Combiner = combiner;
                this.Key = key;
                this.Accumulator = accumulator;
                this.Done = done;
            }
            public override Simulation.Qualeto.Proc<Microsoft.FSharp.Core.Unit> Invoke(Simulation.Qualeto.Results.Array4<Simulation.Qualeto.Blocks.Block<TInput, T>> blocks) {
                return Simulation.Qualeto.ProcWorkflow.proc.For<Simulation.Qualeto.Results.Array3<Simulation.Qualeto.Blocks.Block<TInput, T>>>(blocks.Array, new Array3ForLoop<T, TInput>(this.Combiner, this.Key, this.Accumulator, this.Done));
            }
        }
        /// <summary>
        /// Final step after the loop: reports either the folded result or an error, depending on
        /// whether any block result was stored.
        /// </summary>
        internal sealed class RefCellPair<T> : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<T>, Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit> {
            public Microsoft.FSharp.Core.FSharpRef<T> Accumulator;
            public Microsoft.FSharp.Core.FSharpRef<bool> Done;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal RefCellPair(Microsoft.FSharp.Core.FSharpRef<T> accumulator, Microsoft.FSharp.Core.FSharpRef<bool> done) {
                this.Accumulator = accumulator;
                this.Done = done;
            }
            public override Microsoft.FSharp.Core.Unit Invoke(System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<T>, Simulation.Qualeto.Point> args) {
                Simulation.Qualeto.ContParams<T> parameters = args.Item2;
                Simulation.Qualeto.Point point = args.Item3;
                // Cancellation is checked again here because the loop may have finished at a later
                // point than when the process started.
                if (parameters.Aux.Id.CancellationActivated) {
                    parameters.Aux.Id.DeactivateCancellation();
                    return Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Simulation.Qualeto.Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(parameters.Aux.CCont, null, point);
                }
                // If no block delivered a value, for example when the outer array or every nested
                // array is empty, done is still false and the accumulator still holds default(T),
                // so a DefinitionError goes to the error continuation instead of that placeholder.
                if (!this.Done.contents) {
                    return Microsoft.FSharp.Core.FSharpFunc<System.Exception, Simulation.Qualeto.Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(parameters.Aux.ECont, new DefinitionError("The array has zero length."), point);
                }
                // At least one result was stored, so the accumulator holds the first result alone
                // or the combined value of all of them.
                return Microsoft.FSharp.Core.FSharpFunc<T, Simulation.Qualeto.Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(parameters.Cont, this.Accumulator.contents, point);
            }
        }
        /// <summary>
        /// Continuation of a bound body: when the body finishes with unit at some point, it starts
        /// Process with the id and parameters captured at bind time but with that new point, so the
        /// second process's result reaches the original Cont.
        /// </summary>
        internal sealed class ProcDelayClosure<T> : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<Microsoft.FSharp.Core.Unit, Simulation.Qualeto.Point, Microsoft.FSharp.Core.Unit> {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.Proc<T> Process;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.ProcId Id;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.ContParams<T> Params;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ProcDelayClosure(Simulation.Qualeto.Proc<T> process, Simulation.Qualeto.ProcId id, Simulation.Qualeto.ContParams<T> parameters) {
                this.Process = process;
                this.Id = id;
                this.Params = parameters;
            }
            public override Microsoft.FSharp.Core.Unit Invoke(Microsoft.FSharp.Core.Unit unit, Simulation.Qualeto.Point point) {
                return this.Process.Invoke.Invoke(new System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<T>, Simulation.Qualeto.Point>(this.Id, this.Params, point));
            }
        }
        /// <summary>
        /// Runs Body, then Process, as one process: Body gets continuation parameters whose Cont is
        /// a ProcDelayClosure for Process and whose Aux is the caller's, so errors and cancellation
        /// from either part reach the same handlers and only Process's value is passed on.
        /// </summary>
        internal sealed class ProcBindClosure<T> : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<T>, Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit> {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.Proc<Microsoft.FSharp.Core.Unit> Body;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.Proc<T> Process;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ProcBindClosure(Simulation.Qualeto.Proc<Microsoft.FSharp.Core.Unit> body, Simulation.Qualeto.Proc<T> process) {
                this.Body = body;
                this.Process = process;
            }
            public override Microsoft.FSharp.Core.Unit Invoke(System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<T>, Simulation.Qualeto.Point> args) {
                Simulation.Qualeto.ProcId id = args.Item1;
                Simulation.Qualeto.ContParams<T> parameters = args.Item2;
                Simulation.Qualeto.Point point = args.Item3;
                if (parameters.Aux.Id.CancellationActivated) {
                    parameters.Aux.Id.DeactivateCancellation();
                    return (Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Simulation.Qualeto.Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(parameters.Aux.CCont, null, point));
                } else {
                    // Captures the caller's T-typed parameters; Body only sees the unit-typed ones
                    // built on the next line.
                    Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Point, Microsoft.FSharp.Core.Unit>> cont = new ProcDelayClosure<T>(this.Process, id, parameters);
                    Simulation.Qualeto.ContParams<Microsoft.FSharp.Core.Unit> unitParams = new Simulation.Qualeto.ContParams<Microsoft.FSharp.Core.Unit>(cont, parameters.Aux);
                    // Body runs under the same id and point; the T-typed parameters are kept only
                    // inside the delay closure until Body completes.
                    return this.Body.Invoke.Invoke(new System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<Microsoft.FSharp.Core.Unit>, Simulation.Qualeto.Point>(id, unitParams, point));
                }
            }
        }
        /// <summary>
        /// Third loop level: given one Array3 it returns a process looping over that element's
        /// Array2 items, passing the same shared state down.
        /// </summary>
        internal sealed class Array3ForLoop<T, TInput> : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Results.Array3<Simulation.Qualeto.Blocks.Block<TInput, T>>, Simulation.Qualeto.Proc<Microsoft.FSharp.Core.Unit>> {
            public Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.FSharpFunc<T, T>> Combiner;
            public TInput Key;
            public Microsoft.FSharp.Core.FSharpRef<T> Accumulator;
            public Microsoft.FSharp.Core.FSharpRef<bool> Done;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal Array3ForLoop(Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.FSharpFunc<T, T>> combiner, TInput key, Microsoft.FSharp.Core.FSharpRef<T> accumulator, Microsoft.FSharp.Core.FSharpRef<bool> done) {
                this.Combiner = combiner;
                this.Key = key;
                this.Accumulator = accumulator;
                this.Done = done;
            }
            public override Simulation.Qualeto.Proc<Microsoft.FSharp.Core.Unit> Invoke(Simulation.Qualeto.Results.Array3<Simulation.Qualeto.Blocks.Block<TInput, T>> blocks) {
                return Simulation.Qualeto.ProcWorkflow.proc.For<Simulation.Qualeto.Results.Array2<Simulation.Qualeto.Blocks.Block<TInput, T>>>(blocks.Array, new Array2ForLoop<T, TInput>(this.Combiner, this.Key, this.Accumulator, this.Done));
            }
        }
        /// <summary>
        /// Fourth loop level: given one Array2 it returns a process looping over that element's
        /// Array1 items.
        /// </summary>
        internal sealed class Array2ForLoop<T, TInput> : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Results.Array2<Simulation.Qualeto.Blocks.Block<TInput, T>>, Simulation.Qualeto.Proc<Microsoft.FSharp.Core.Unit>> {
            public Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.FSharpFunc<T, T>> Combiner;
            public TInput Key;
            public Microsoft.FSharp.Core.FSharpRef<T> Accumulator;
            public Microsoft.FSharp.Core.FSharpRef<bool> Done;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal Array2ForLoop(Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.FSharpFunc<T, T>> combiner, TInput key, Microsoft.FSharp.Core.FSharpRef<T> accumulator, Microsoft.FSharp.Core.FSharpRef<bool> done) {
                this.Combiner = combiner;
                this.Key = key;
                this.Accumulator = accumulator;
                this.Done = done;
            }
            public override Simulation.Qualeto.Proc<Microsoft.FSharp.Core.Unit> Invoke(Simulation.Qualeto.Results.Array2<Simulation.Qualeto.Blocks.Block<TInput, T>> blocks) {
                return Simulation.Qualeto.ProcWorkflow.proc.For<Simulation.Qualeto.Results.Array1<Simulation.Qualeto.Blocks.Block<TInput, T>>>(blocks.Array, new Array1ForLoop<T, TInput>(this.Combiner, this.Key, this.Accumulator, this.Done));
            }
        }
        internal sealed class Array1ForLoop<T, TInput> : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Results.Array1<Simulation.Qualeto.Blocks.Block<TInput, T>>, Simulation.Qualeto.Proc<Microsoft.FSharp.Core.Unit>> {
            public Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.FSharpFunc<T, T>> Combiner;
            public TInput Key;
            public Microsoft.FSharp.Core.FSharpRef<T> Accumulator;
            public Microsoft.FSharp.Core.FSharpRef<bool> Done;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal Array1ForLoop(Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.FSharpFunc<T, T>> combiner, TInput key, Microsoft.FSharp.Core.FSharpRef<T> accumulator, Microsoft.FSharp.Core.FSharpRef<bool> done) {
                this.Combiner = combiner;
                this.Key = key;
                this.Accumulator = accumulator;
                this.Done = done;
            }
            public override Simulation.Qualeto.Proc<Microsoft.FSharp.Core.Unit> Invoke(Simulation.Qualeto.Results.Array1<Simulation.Qualeto.Blocks.Block<TInput, T>> blocks) {
                // Innermost loop over single blocks: each block gets a BlockRunClosure process, so
                // blocks run one at a time in array order at every level, finishing all of one
                // outer element before the next.
                return Simulation.Qualeto.ProcWorkflow.proc.For<Simulation.Qualeto.Blocks.Block<TInput, T>>(blocks.Array, new BlockRunClosure<T, TInput>(this.Combiner, this.Key, this.Accumulator, this.Done));
            }
        }
        /// <summary>
        /// Builds the loop-body process for one block, linking the block's run to the shared fold
        /// state.
        /// </summary>
        internal sealed class BlockRunClosure<T, TInput> : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Block<TInput, T>, Simulation.Qualeto.Proc<Microsoft.FSharp.Core.Unit>> {
            public Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.FSharpFunc<T, T>> Combiner;
            public TInput Key;
            public Microsoft.FSharp.Core.FSharpRef<T> Accumulator;
            public Microsoft.FSharp.Core.FSharpRef<bool> Done;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal BlockRunClosure(Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.FSharpFunc<T, T>> combiner, TInput key, Microsoft.FSharp.Core.FSharpRef<T> accumulator, Microsoft.FSharp.Core.FSharpRef<bool> done) {
                this.Combiner = combiner;
                this.Key = key;
                this.Accumulator = accumulator;
                this.Done = done;
            }
            public override Simulation.Qualeto.Proc<Microsoft.FSharp.Core.Unit> Invoke(Simulation.Qualeto.Blocks.Block<TInput, T> block) {
                // Runs the block on the shared Key; the returned process is not started here but
                // wrapped so its value can be folded into the accumulator.
                Simulation.Qualeto.Proc<T> run = Simulation.Qualeto.Blocks.BlockModule.Run<TInput, T>(this.Key, block);
                return new Simulation.Qualeto.Proc<Microsoft.FSharp.Core.Unit>(new ProcResumeClosure<T>(this.Combiner, this.Accumulator, this.Done, run));
            }
        }
        /// <summary>
        /// Continuation given to a block's process: receives its value and the current point, folds
        /// the value in and resumes the enclosing loop.
        /// </summary>
        internal sealed class RunLoopStateClosure<T> : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<T, Simulation.Qualeto.Point, Microsoft.FSharp.Core.Unit> {
            public Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.FSharpFunc<T, T>> Combiner;
            public Microsoft.FSharp.Core.FSharpRef<T> Accumulator;
            public Microsoft.FSharp.Core.FSharpRef<bool> Done;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.ProcId Id;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.ContParams<Microsoft.FSharp.Core.Unit> Params;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal RunLoopStateClosure(Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.FSharpFunc<T, T>> combiner, Microsoft.FSharp.Core.FSharpRef<T> accumulator, Microsoft.FSharp.Core.FSharpRef<bool> done, Simulation.Qualeto.ProcId id, Simulation.Qualeto.ContParams<Microsoft.FSharp.Core.Unit> parameters) {
                this.Combiner = combiner;
                this.Accumulator = accumulator;
                this.Done = done;
                this.Id = id;
                this.Params = parameters;
            }
            public override Microsoft.FSharp.Core.Unit Invoke(T value, Simulation.Qualeto.Point point) {
                // The first result is stored as it is; each later one becomes
                // Combiner(accumulated, value). With subtraction and results 3, 5, 2 the
                // accumulator goes 3, then 3-5 = -2, then -2-2 = -4, so argument order matters for
                // non-commutative combiners.
                this.Accumulator.contents = this.Done.contents ? Microsoft.FSharp.Core.FSharpFunc<T, T>.InvokeFast(this.Combiner, this.Accumulator.contents, value) : value;
                // Set after the write so the first call takes the store branch and all later calls
                // take the combine branch.
                this.Done.contents = true;
                // Passes unit to the loop's Cont captured in Params so the For loop moves on to
                // the next block at the block's finishing point.
                return Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Simulation.Qualeto.Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(this.Params.Cont, null, point);
            }
        }
        /// <summary>
        /// Loop-body process for one block: turns the loop's unit continuation into a T
        /// continuation so the block's value is folded before the loop continues.
        /// </summary>
        internal sealed class ProcResumeClosure<T> : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<Microsoft.FSharp.Core.Unit>, Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit> {
            public Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.FSharpFunc<T, T>> Combiner;
            public Microsoft.FSharp.Core.FSharpRef<T> Accumulator;
            public Microsoft.FSharp.Core.FSharpRef<bool> Done;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.Proc<T> Process;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ProcResumeClosure(Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.FSharpFunc<T, T>> combiner, Microsoft.FSharp.Core.FSharpRef<T> accumulator, Microsoft.FSharp.Core.FSharpRef<bool> done, Simulation.Qualeto.Proc<T> process) {
                this.Combiner = combiner;
                this.Accumulator = accumulator;
                this.Done = done;
                this.Process = process;
            }
            public override Microsoft.FSharp.Core.Unit Invoke(System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<Microsoft.FSharp.Core.Unit>, Simulation.Qualeto.Point> args) {
                Simulation.Qualeto.ProcId id = args.Item1;
                Simulation.Qualeto.ContParams<Microsoft.FSharp.Core.Unit> parameters = args.Item2;
                Simulation.Qualeto.Point point = args.Item3;
                // Checked before the block's process starts, so a cancelled loop skips the block
                // and its value is never folded.
                if (parameters.Aux.Id.CancellationActivated) {
                    parameters.Aux.Id.DeactivateCancellation();
                    return Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Simulation.Qualeto.Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(parameters.Aux.CCont, null, point);
                }
                // The new parameters keep the loop's Aux, so an error or cancellation raised
                // inside the block bypasses the fold and goes straight to the loop's handlers.
                Simulation.Qualeto.ContParams<T> next = new Simulation.Qualeto.ContParams<T>(new RunLoopStateClosure<T>(this.Combiner, this.Accumulator, this.Done, id, parameters), parameters.Aux);
                // Starts the block's process under the loop's id; control returns to the loop only
                // through RunLoopStateClosure or through Aux.
                return this.Process.Invoke.Invoke(new System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<T>, Simulation.Qualeto.Point>(id, next, point));
            }
        }
        /// <summary>
        /// Process that reads the ref cell's contents when it is run, not when it is built, and
        /// returns that value.
        /// </summary>
        internal sealed class TryReadRefClosure<T> : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<T>, Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit> {
            public Microsoft.FSharp.Core.FSharpRef<T> Cell;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal TryReadRefClosure(Microsoft.FSharp.Core.FSharpRef<T> cell) {
                this.Cell = cell;
            }
            public override Microsoft.FSharp.Core.Unit Invoke(System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<T>, Simulation.Qualeto.Point> args) {
                Simulation.Qualeto.ProcId id = args.Item1;
                Simulation.Qualeto.ContParams<T> parameters = args.Item2;
                Simulation.Qualeto.Point point = args.Item3;
                if (parameters.Aux.Id.CancellationActivated) {
                    parameters.Aux.Id.DeactivateCancellation();
                    return (Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Simulation.Qualeto.Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(parameters.Aux.CCont, null, point));
                } else {
                    Simulation.Qualeto.Proc<T> created, next = default;
                    created = next;
                    System.Exception failure = default;
                    T value;
                    System.Exception error;
                    // Only reading the cell and building the return process happen inside try;
                    // starting that process is done afterwards, so exceptions from later
                    // continuations are not caught and sent to ECont here.
                    try {
                        value = this.Cell.contents;
                        created = new Simulation.Qualeto.Proc<T>(new ValueReturnClosure<T>(value));
                    } catch (System.Exception ex) {
                        // Objects thrown that are not Exception instances arrive wrapped in
                        // RuntimeWrappedException; the wrapped object is taken out so the error
                        // continuation sees the thrown value rather than the wrapper.
                        object unwrapped = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException : ex;
                        error = (System.Exception)unwrapped;
                        failure = error;
                    }
                    error = failure;
                    // A null failure means the read succeeded and created holds the
                    // value-returning process.
                    if (error == null) {
                        next = created;
                        return next.Invoke.Invoke(new System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<T>, Simulation.Qualeto.Point>(id, parameters, point));
                    } else {
                        // A failed read is reported to the error continuation at the current point
                        // rather than thrown to the caller.
                        return (Microsoft.FSharp.Core.FSharpFunc<System.Exception, Simulation.Qualeto.Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(parameters.Aux.ECont, error, point));
                    }
                }
            }
        }
        /// <summary>
        /// Unit continuation that starts Process with the saved id and parameters at whatever point
        /// it is called with; same shape as ProcDelayClosure and created by ProcSuspendBindClosure.
        /// </summary>
        internal sealed class ProcSuspendClosure<T> : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<Microsoft.FSharp.Core.Unit, Simulation.Qualeto.Point, Microsoft.FSharp.Core.Unit> {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.Proc<T> Process;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.ProcId Id;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.ContParams<T> Params;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ProcSuspendClosure(Simulation.Qualeto.Proc<T> process, Simulation.Qualeto.ProcId id, Simulation.Qualeto.ContParams<T> parameters) {
                this.Process = process;
                this.Id = id;
                this.Params = parameters;
            }
            public override Microsoft.FSharp.Core.Unit Invoke(Microsoft.FSharp.Core.Unit unit, Simulation.Qualeto.Point point) {
                return this.Process.Invoke.Invoke(new System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<T>, Simulation.Qualeto.Point>(this.Id, this.Params, point));
            }
        }
        /// <summary>
        /// Sequential composition with the same steps as ProcBindClosure: checks cancellation, runs
        /// Body with a unit continuation that starts Process through ProcSuspendClosure, and shares
        /// the caller's Aux between both.
        /// </summary>
        internal sealed class ProcSuspendBindClosure<T> : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<T>, Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit> {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.Proc<Microsoft.FSharp.Core.Unit> Body;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.Proc<T> Process;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ProcSuspendBindClosure(Simulation.Qualeto.Proc<Microsoft.FSharp.Core.Unit> body, Simulation.Qualeto.Proc<T> process) {
                this.Body = body;
                this.Process = process;
            }
            public override Microsoft.FSharp.Core.Unit Invoke(System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<T>, Simulation.Qualeto.Point> args) {
                Simulation.Qualeto.ProcId id = args.Item1;
                Simulation.Qualeto.ContParams<T> parameters = args.Item2;
                Simulation.Qualeto.Point point = args.Item3;
                if (parameters.Aux.Id.CancellationActivated) {
                    parameters.Aux.Id.DeactivateCancellation();
                    return (Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Simulation.Qualeto.Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(parameters.Aux.CCont, null, point));
                } else {
                    Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Point, Microsoft.FSharp.Core.Unit>> cont = new ProcSuspendClosure<T>(this.Process, id, parameters);
                    Simulation.Qualeto.ContParams<Microsoft.FSharp.Core.Unit> unitParams = new Simulation.Qualeto.ContParams<Microsoft.FSharp.Core.Unit>(cont, parameters.Aux);
                    return this.Body.Invoke.Invoke(new System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<Microsoft.FSharp.Core.Unit>, Simulation.Qualeto.Point>(id, unitParams, point));
                }
            }
        }
        /// <summary>
        /// Process that delivers a fixed value to Cont unless a pending cancellation is found
        /// first; TryReadRefClosure wraps each value it reads in one.
        /// </summary>
        internal sealed class ValueReturnClosure<T> : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<T>, Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit> {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public T Value;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ValueReturnClosure(T value) {
                this.Value = value;
            }
            public override Microsoft.FSharp.Core.Unit Invoke(System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<T>, Simulation.Qualeto.Point> args) {
                Simulation.Qualeto.ContParams<T> parameters = args.Item2;
                Simulation.Qualeto.Point point = args.Item3;
                if (parameters.Aux.Id.CancellationActivated) {
                    parameters.Aux.Id.DeactivateCancellation();
                    return (Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Simulation.Qualeto.Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(parameters.Aux.CCont, null, point));
                } else {
                    // Cont receives the value fixed when this closure was made, at the point where
                    // the process runs.
                    return (Microsoft.FSharp.Core.FSharpFunc<T, Simulation.Qualeto.Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(parameters.Cont, this.Value, point));
                }
            }
        }
        /// <summary>
        /// Function of a point that evaluates each route for the stored transact at that point and
        /// folds their values with Combiner, returning T directly instead of through continuations.
        /// </summary>
        internal sealed class TransactRouteClosure<T> : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Point, T> {
            public Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.FSharpFunc<T, T>> Combiner;
            /// <summary>
            /// Route functions grouped in an Array5; Items yields the functions from it that are
            /// evaluated.
            /// </summary>
            public Simulation.Qualeto.Results.Array5<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<T>>> Routes;
            /// <summary>
            /// The same transact, whose data is a map from string keys to objects, is passed to
            /// every route.
            /// </summary>
            public Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>> Transact;
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal TransactRouteClosure(Microsoft.FSharp.Core.FSharpFunc<T, Microsoft.FSharp.Core.FSharpFunc<T, T>> combiner, Simulation.Qualeto.Results.Array5<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<T>>> routes, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>> transact) {
                this.Combiner = combiner;
                this.Routes = routes;
                this.Transact = transact;
            }
            /// <summary>
            /// Every route is applied to the transact and their values are combined in order.
            /// </summary>
            public override T Invoke(Simulation.Qualeto.Point point) {
                // Select is lazy, so each route is applied and evaluated at the point only when
                // ReduceItems enumerates it; the lambda adapts the curried Combiner to a
                // two-argument delegate through InvokeFast.
                return ReduceItems((x, y) => Microsoft.FSharp.Core.FSharpFunc<T, T>.InvokeFast(this.Combiner, x, y), System.Linq.Enumerable.Select(Items(this.Routes), f => f.Invoke(this.Transact).Invoke.Invoke(point)));
            }
        }
    }
}
