/*
 * Builds F# function objects that a simulation library runs at a time point, most of them
 * computing a seeded left fold. Each of two parallel chains walks a five-level nested collection
 * of step functions. In the transact chain, each leaf is applied to a Transact value, the
 * resulting eventive runs at the point, and the curried Bind function folds its item into one
 * shared FSharpRef. TransactArrayStep5 and TuplePairArrayStep5 create that reference from Seed,
 * pass the same object down every level and return its final contents. The pair chain has the same
 * shape but passes a tuple of two transacts down. ProcBindWithRef and ContinuationInvoker are
 * continuation-passing process bodies that first consume any pending cancellation; the remaining
 * small point functions read a reference, return a constant or run two eventives in order.
 */
namespace QualetoInterop {
    public static partial class ClosureFactory2 {
        internal sealed partial class ProcBindWithRef<TState, TItem> : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<Microsoft.FSharp.Core.Unit>, Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit> {
            /// <summary>
            /// Keeps the fold function, the FSharpRef it writes through and the inner process whose
            /// item gets folded in. The reference is stored as given, so any other closure holding
            /// the same FSharpRef object sees every update made here.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ProcBindWithRef(Microsoft.FSharp.Core.FSharpFunc<TState, Microsoft.FSharp.Core.FSharpFunc<TItem, TState>> bind, Microsoft.FSharp.Core.FSharpRef<TState> reference, Simulation.Qualeto.Proc<TItem> proc) {
                this.Bind = bind;
                this.Ref = reference;
                this.Proc = proc;
            }
            /// <summary>
            /// Runs the process and folds its result into the reference before going on.
            /// </summary>
            public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit>, global::Simulation.Qualeto.Point> args) {
                // Unpacks the tupled F# argument: the process id goes to the inner process
                // unchanged, and the point from Item3 is reused on both the cancellation path and
                // the normal path.
                global::Simulation.Qualeto.ProcId id = args.Item1;
                global::Simulation.Qualeto.ContParams<global::Microsoft.FSharp.Core.Unit> cont = args.Item2;
                // A pending cancellation on this process id short-circuits the whole step. The
                // flag is cleared first so the cancellation is consumed only once. Control then
                // goes to the cancellation continuation, so neither the inner process nor Bind
                // runs and Ref keeps its old value.
                if (cont.Aux.Id.CancellationActivated) {
                    cont.Aux.Id.DeactivateCancellation();
                    // F# represents the unit value as null, so this passes unit to CCont at the
                    // current point.
                    return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(cont.Aux.CCont, null, args.Item3);
                }
                // Wraps the outer continuation in one that accepts the inner process's item.
                // Reusing cont.Aux means the inner process runs with the same id, cancellation
                // continuation and other auxiliary data as the outer one.
                global::Simulation.Qualeto.ContParams<TItem> next = new global::Simulation.Qualeto.ContParams<TItem>(global::Microsoft.FSharp.Core.FuncConvert.FromFunc<TItem, global::Simulation.Qualeto.Point, global::Microsoft.FSharp.Core.Unit>((item, point) => {
                    // Folds the item into the shared state before resuming. For example, with Bind
                    // as addition, Ref holding 4 and an item of 3, Ref ends up holding 7. This
                    // must happen before cont.Cont so that whatever runs next already sees the
                    // updated value.
                    this.Ref.contents = global::Microsoft.FSharp.Core.FSharpFunc<TState, TItem>.InvokeFast(this.Bind, this.Ref.contents, item);
                    // Resumes the outer continuation with unit, because this step's own result is
                    // carried in Ref rather than returned.
                    return global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::Simulation.Qualeto.Point>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(cont.Cont, null, point);
                }), cont.Aux);
                // Starts the inner process with the rewrapped continuation. Its item reaches Ref
                // only if the process calls next's success continuation; if the process ends
                // through cancellation instead, Ref is not touched.
                return this.Proc.Invoke.Invoke(new global::System.Tuple<global::Simulation.Qualeto.ProcId, global::Simulation.Qualeto.ContParams<TItem>, global::Simulation.Qualeto.Point>(id, next, args.Item3));
            }
        }
        /// <summary>
        /// A process body that finishes at once with a fixed value. If cancellation is pending, the
        /// value is dropped and the cancellation continuation runs instead.
        /// </summary>
        [System.Serializable]
        internal sealed class ContinuationInvoker<T> : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<T>, Simulation.Qualeto.Point>, Microsoft.FSharp.Core.Unit> {
            /// <summary>
            /// The value handed to the success continuation on each run that is not cancelled.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public T Argument;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ContinuationInvoker(T argument) {
                this.Argument = argument;
            }
            public override Microsoft.FSharp.Core.Unit Invoke(System.Tuple<Simulation.Qualeto.ProcId, Simulation.Qualeto.ContParams<T>, Simulation.Qualeto.Point> args) {
                Simulation.Qualeto.ContParams<T> cont = args.Item2;
                Simulation.Qualeto.Point point = args.Item3;
                // The same cancellation check as in ProcBindWithRef: clear the flag, then take the
                // cancellation path with unit.
                if (cont.Aux.Id.CancellationActivated) {
                    cont.Aux.Id.DeactivateCancellation();
                    return Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Simulation.Qualeto.Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(cont.Aux.CCont, null, point);
                }
                // Normal path: passes Argument and the same point straight to the success
                // continuation.
                return Microsoft.FSharp.Core.FSharpFunc<T, Simulation.Qualeto.Point>.InvokeFast<Microsoft.FSharp.Core.Unit>(cont.Cont, this.Argument, point);
            }
        }
        [System.Serializable]
        internal sealed partial class TransactArrayStep5<TState, TItem> : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Point, TState> {
            /// <summary>
            /// Outermost level of the transact fold, a function from a time point to the folded
            /// state. Bind is a curried function from state and item to a new state, applied once
            /// per leaf step.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpFunc<TState, Microsoft.FSharp.Core.FSharpFunc<TItem, TState>> Bind;
            /// <summary>
            /// The starting state. It is returned unchanged when every nested collection is empty,
            /// since Bind is then never called.
            /// </summary>
            public TState Seed;
            /// <summary>
            /// Five-level nested steps. Each leaf turns the Transact value into an eventive that
            /// yields one TItem.
            /// </summary>
            public Simulation.Qualeto.Results.Array5<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<TItem>>> Steps;
            /// <summary>
            /// The argument given to every leaf step; all leaves receive this same instance.
            /// </summary>
            public Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>> Transact;
            /// <summary>
            /// Only stores its arguments; no step is applied or evaluated until Invoke.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal TransactArrayStep5(Microsoft.FSharp.Core.FSharpFunc<TState, Microsoft.FSharp.Core.FSharpFunc<TItem, TState>> bind, TState seed, Simulation.Qualeto.Results.Array5<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<TItem>>> steps, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>> transact) {
                this.Bind = bind;
                this.Seed = seed;
                this.Steps = steps;
                this.Transact = transact;
            }
            /// <summary>
            /// Evaluates the whole fold at one point. For example, with Seed 0, Bind as addition
            /// and leaves yielding 2 then 3, the reference goes 0 -&gt; 2 -&gt; 5 and 5 is
            /// returned.
            /// </summary>
            public override TState Invoke(global::Simulation.Qualeto.Point point) {
                // A fresh reference for each Invoke keeps repeated calls from sharing accumulated
                // state; the Seed field is only read here.
                global::Microsoft.FSharp.Core.FSharpRef<TState> reference = new global::Microsoft.FSharp.Core.FSharpRef<TState>(this.Seed);
                // Runs the next level purely for its effect on reference; the unit it returns is
                // discarded.
                new TransactArrayStep4Ref<TState, TItem>(this.Bind, this.Transact, reference, this.Steps.Array).Invoke(point);
                // Read only after all nested loops finish, so it reflects every leaf in
                // enumeration order. If any step throws, the exception propagates and no partial
                // state is returned.
                return reference.contents;
            }
        }
        [System.Serializable]
        internal sealed partial class TransactArrayStep4Ref<TState, TItem> : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Point, Microsoft.FSharp.Core.Unit> {
            /// <summary>
            /// Fourth nesting level. It iterates its Array4 values and hands each one's inner
            /// collection to a new TransactArrayStep3 with the same Bind, Transact and Ref.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpFunc<TState, Microsoft.FSharp.Core.FSharpFunc<TItem, TState>> Bind;
            public Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>> Transact;
            /// <summary>
            /// The reference created by the TransactArrayStep5 call that built this level; every
            /// lower level writes through this same object.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpRef<TState> Ref;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public System.Collections.Generic.IEnumerable<Simulation.Qualeto.Results.Array4<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<TItem>>>> Steps;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal TransactArrayStep4Ref(Microsoft.FSharp.Core.FSharpFunc<TState, Microsoft.FSharp.Core.FSharpFunc<TItem, TState>> bind, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>> transact, Microsoft.FSharp.Core.FSharpRef<TState> reference, System.Collections.Generic.IEnumerable<Simulation.Qualeto.Results.Array4<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<TItem>>>> steps) {
                this.Bind = bind;
                this.Transact = transact;
                this.Ref = reference;
                this.Steps = steps;
            }
            public override global::Microsoft.FSharp.Core.Unit Invoke(global::Simulation.Qualeto.Point point) {
                // Each item is processed all the way down to its leaves before the next one is
                // enumerated, so the fold is depth-first. An empty collection leaves Ref
                // untouched.
                foreach (var item in this.Steps) {
                    new TransactArrayStep3<TState, TItem>(this.Bind, this.Transact, this.Ref, item.Array).Invoke(point);
                }
                // Returns F# unit (null); the useful result lives in Ref.
                return null;
            }
        }
        /// <summary>
        /// A point function that yields whatever the reference holds at the moment it is invoked.
        /// </summary>
        [System.Serializable]
        internal sealed class RefReadEventive<T> : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Point, T> {
            public Microsoft.FSharp.Core.FSharpRef<T> Ref;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal RefReadEventive(Microsoft.FSharp.Core.FSharpRef<T> reference) {
                this.Ref = reference;
            }
            public override T Invoke(Simulation.Qualeto.Point point) {
                Simulation.Qualeto.Eventive<T> eventive;
                // The read happens on each Invoke, not at construction, so updates made to Ref
                // after this object was created are seen.
                T value = this.Ref.contents;
                // Wraps the value in a ConstantPointFunc-backed eventive that ignores its point,
                // so invoking it at point returns exactly the value just read.
                eventive = new Simulation.Qualeto.Eventive<T>(new ClosureFactory2.ConstantPointFunc<T>(value));
                return eventive.Invoke.Invoke(point);
            }
        }
        /// <summary>
        /// Runs two eventives at the same point in order, discards the first one's unit result and
        /// returns the second one's result.
        /// </summary>
        [System.Serializable]
        internal sealed class SequenceThenEventive<T> : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Point, T> {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.Eventive<Microsoft.FSharp.Core.Unit> First;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.Eventive<T> Second;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal SequenceThenEventive(Simulation.Qualeto.Eventive<Microsoft.FSharp.Core.Unit> first, Simulation.Qualeto.Eventive<T> second) {
                this.First = first;
                this.Second = second;
            }
            public override T Invoke(Simulation.Qualeto.Point point) {
                // First runs to completion before Second starts, so any effects of First are
                // visible to Second. If First throws, Second never runs.
                this.First.Invoke.Invoke(point);
                return this.Second.Invoke.Invoke(point);
            }
        }
        [System.Serializable]
        internal sealed partial class TransactArrayStep3<TState, TItem> : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Point, Microsoft.FSharp.Core.Unit> {
            /// <summary>
            /// Third nesting level of the transact fold. Each Array3's inner collection goes to a
            /// new TransactArrayStep2 that shares the same Ref.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpFunc<TState, Microsoft.FSharp.Core.FSharpFunc<TItem, TState>> Bind;
            public Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>> Transact;
            public Microsoft.FSharp.Core.FSharpRef<TState> Ref;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public System.Collections.Generic.IEnumerable<Simulation.Qualeto.Results.Array3<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<TItem>>>> Steps;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal TransactArrayStep3(Microsoft.FSharp.Core.FSharpFunc<TState, Microsoft.FSharp.Core.FSharpFunc<TItem, TState>> bind, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>> transact, Microsoft.FSharp.Core.FSharpRef<TState> reference, System.Collections.Generic.IEnumerable<Simulation.Qualeto.Results.Array3<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<TItem>>>> steps) {
                this.Bind = bind;
                this.Transact = transact;
                this.Ref = reference;
                this.Steps = steps;
            }
            public override global::Microsoft.FSharp.Core.Unit Invoke(global::Simulation.Qualeto.Point point) {
                // The order of enumeration here is the order in which the leaves below are folded.
                foreach (var item in this.Steps) {
                    new TransactArrayStep2<TState, TItem>(this.Bind, this.Transact, this.Ref, item.Array).Invoke(point);
                }
                return null;
            }
        }
        [System.Serializable]
        internal sealed partial class TransactArrayStep2<TState, TItem> : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Point, Microsoft.FSharp.Core.Unit> {
            /// <summary>
            /// Second nesting level. Each Array2's inner collection goes to a new
            /// TransactArrayStep1, still with one shared Ref.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpFunc<TState, Microsoft.FSharp.Core.FSharpFunc<TItem, TState>> Bind;
            public Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>> Transact;
            public Microsoft.FSharp.Core.FSharpRef<TState> Ref;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public System.Collections.Generic.IEnumerable<Simulation.Qualeto.Results.Array2<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<TItem>>>> Steps;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal TransactArrayStep2(Microsoft.FSharp.Core.FSharpFunc<TState, Microsoft.FSharp.Core.FSharpFunc<TItem, TState>> bind, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>> transact, Microsoft.FSharp.Core.FSharpRef<TState> reference, System.Collections.Generic.IEnumerable<Simulation.Qualeto.Results.Array2<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<TItem>>>> steps) {
                this.Bind = bind;
                this.Transact = transact;
                this.Ref = reference;
                this.Steps = steps;
            }
            public override global::Microsoft.FSharp.Core.Unit Invoke(global::Simulation.Qualeto.Point point) {
                foreach (var item in this.Steps) {
                    new TransactArrayStep1<TState, TItem>(this.Bind, this.Transact, this.Ref, item.Array).Invoke(point);
                }
                return null;
            }
        }
        [System.Serializable]
        internal sealed partial class TransactArrayStep1<TState, TItem> : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Point, Microsoft.FSharp.Core.Unit> {
            /// <summary>
            /// Innermost array level. Each Array1's inner collection of leaf step functions goes to
            /// TransactEnumerableStep.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpFunc<TState, Microsoft.FSharp.Core.FSharpFunc<TItem, TState>> Bind;
            public Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>> Transact;
            public Microsoft.FSharp.Core.FSharpRef<TState> Ref;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public System.Collections.Generic.IEnumerable<Simulation.Qualeto.Results.Array1<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<TItem>>>> Steps;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal TransactArrayStep1(Microsoft.FSharp.Core.FSharpFunc<TState, Microsoft.FSharp.Core.FSharpFunc<TItem, TState>> bind, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>> transact, Microsoft.FSharp.Core.FSharpRef<TState> reference, System.Collections.Generic.IEnumerable<Simulation.Qualeto.Results.Array1<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<TItem>>>> steps) {
                this.Bind = bind;
                this.Transact = transact;
                this.Ref = reference;
                this.Steps = steps;
            }
            public override global::Microsoft.FSharp.Core.Unit Invoke(global::Simulation.Qualeto.Point point) {
                foreach (var item in this.Steps) {
                    new TransactEnumerableStep<TState, TItem>(this.Bind, this.Transact, this.Ref, item.Array).Invoke(point);
                }
                return null;
            }
        }
        [System.Serializable]
        internal sealed partial class TransactEnumerableStep<TState, TItem> : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Point, Microsoft.FSharp.Core.Unit> {
            /// <summary>
            /// Leaf level of the transact fold. It holds plain step functions, each taking the
            /// Transact value and returning an eventive that yields one item.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpFunc<TState, Microsoft.FSharp.Core.FSharpFunc<TItem, TState>> Bind;
            public Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>> Transact;
            public Microsoft.FSharp.Core.FSharpRef<TState> Ref;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public System.Collections.Generic.IEnumerable<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<TItem>>> Steps;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal TransactEnumerableStep(Microsoft.FSharp.Core.FSharpFunc<TState, Microsoft.FSharp.Core.FSharpFunc<TItem, TState>> bind, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>> transact, Microsoft.FSharp.Core.FSharpRef<TState> reference, System.Collections.Generic.IEnumerable<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<TItem>>> steps) {
                this.Bind = bind;
                this.Transact = transact;
                this.Ref = reference;
                this.Steps = steps;
            }
            public override global::Microsoft.FSharp.Core.Unit Invoke(global::Simulation.Qualeto.Point point) {
                // Enumeration is lazy with respect to the steps: each step is applied to Transact
                // only when the loop reaches it.
                foreach (var step in this.Steps) {
                    // The eventive built by the step runs immediately at point inside
                    // ProcRefEventiveBind. Each item is therefore folded into Ref before the next
                    // step is even applied, and a later step's eventive can observe the state left
                    // by earlier ones.
                    new ProcRefEventiveBind<TState, TItem>(this.Bind, this.Ref, step.Invoke(this.Transact)).Invoke(point);
                }
                return null;
            }
        }
        [System.Serializable]
        internal sealed partial class ProcRefEventiveBind<TState, TItem> : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Point, Microsoft.FSharp.Core.Unit> {
            /// <summary>
            /// Runs one eventive at a point and folds its item into the shared reference.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpFunc<TState, Microsoft.FSharp.Core.FSharpFunc<TItem, TState>> Bind;
            public Microsoft.FSharp.Core.FSharpRef<TState> Ref;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.Eventive<TItem> Next;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ProcRefEventiveBind(Microsoft.FSharp.Core.FSharpFunc<TState, Microsoft.FSharp.Core.FSharpFunc<TItem, TState>> bind, Microsoft.FSharp.Core.FSharpRef<TState> reference, Simulation.Qualeto.Eventive<TItem> next) {
                this.Bind = bind;
                this.Ref = reference;
                this.Next = next;
            }
            public override global::Microsoft.FSharp.Core.Unit Invoke(global::Simulation.Qualeto.Point point) {
                // The eventive is evaluated before Ref is read; if it throws, Ref keeps its
                // previous value.
                TItem item = this.Next.Invoke.Invoke(point);
                // One left-fold step: the new state is Bind applied to the old state and the item.
                // For example, with Bind as max, a state of 5 and an item of 2, the state stays 5.
                this.Ref.contents = global::Microsoft.FSharp.Core.FSharpFunc<TState, TItem>.InvokeFast(this.Bind, this.Ref.contents, item);
                // Unit result; the effect is the write to Ref above.
                return null;
            }
        }
        /// <summary>
        /// A point function that ignores the point and returns the current Value field.
        /// </summary>
        [System.Serializable]
        internal sealed class ConstantPointFunc<T> : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Point, T> {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public T Value;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ConstantPointFunc(T value) {
                this.Value = value;
            }
            public override T Invoke(Simulation.Qualeto.Point point) {
                // The point argument is never used, so every invocation returns the same stored
                // value regardless of time.
                return this.Value;
            }
        }
        [System.Serializable]
        internal sealed partial class TuplePairArrayStep5<TState, TItem> : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Point, TState> {
            /// <summary>
            /// Pair-based counterpart of TransactArrayStep5. It builds the same seeded reference
            /// over five nested levels, but each leaf step takes a tuple of two transact values
            /// from Pair.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpFunc<TState, Microsoft.FSharp.Core.FSharpFunc<TItem, TState>> Bind;
            /// <summary>
            /// The starting state of the pair fold, left in place when the nested collections
            /// contain nothing.
            /// </summary>
            public TState Seed;
            public Simulation.Qualeto.Results.Array5<Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Eventive<TItem>>> Steps;
            /// <summary>
            /// Passed down unchanged through every level, so all leaves receive the same tuple
            /// instance.
            /// </summary>
            public System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>> Pair;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal TuplePairArrayStep5(Microsoft.FSharp.Core.FSharpFunc<TState, Microsoft.FSharp.Core.FSharpFunc<TItem, TState>> bind, TState seed, Simulation.Qualeto.Results.Array5<Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Eventive<TItem>>> steps, System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>> pair) {
                this.Bind = bind;
                this.Seed = seed;
                this.Steps = steps;
                this.Pair = pair;
            }
            public override TState Invoke(global::Simulation.Qualeto.Point point) {
                // A new reference for each call, as in TransactArrayStep5, so separate evaluations
                // never mix their states.
                global::Microsoft.FSharp.Core.FSharpRef<TState> reference = new global::Microsoft.FSharp.Core.FSharpRef<TState>(this.Seed);
                new TuplePairArrayStep4<TState, TItem>(this.Bind, this.Pair, reference, this.Steps.Array).Invoke(point);
                // Whatever the nested levels left in the reference once they have all returned.
                return reference.contents;
            }
        }
        [System.Serializable]
        internal sealed partial class TuplePairArrayStep4<TState, TItem> : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Point, Microsoft.FSharp.Core.Unit> {
            /// <summary>
            /// Fourth level of the pair fold, mirroring TransactArrayStep4Ref with Pair in place of
            /// Transact.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpFunc<TState, Microsoft.FSharp.Core.FSharpFunc<TItem, TState>> Bind;
            public System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>> Pair;
            public Microsoft.FSharp.Core.FSharpRef<TState> Ref;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public System.Collections.Generic.IEnumerable<Simulation.Qualeto.Results.Array4<Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Eventive<TItem>>>> Steps;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal TuplePairArrayStep4(Microsoft.FSharp.Core.FSharpFunc<TState, Microsoft.FSharp.Core.FSharpFunc<TItem, TState>> bind, System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>> pair, Microsoft.FSharp.Core.FSharpRef<TState> reference, System.Collections.Generic.IEnumerable<Simulation.Qualeto.Results.Array4<Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Eventive<TItem>>>> steps) {
                this.Bind = bind;
                this.Pair = pair;
                this.Ref = reference;
                this.Steps = steps;
            }
            public override global::Microsoft.FSharp.Core.Unit Invoke(global::Simulation.Qualeto.Point point) {
                // Depth-first: each Array4 item is handled completely before the next is
                // enumerated, and all items use the same point.
                foreach (var item in this.Steps) {
                    new TuplePairArrayStep3<TState, TItem>(this.Bind, this.Pair, this.Ref, item.Array).Invoke(point);
                }
                // Returns unit; results travel through Ref.
                return null;
            }
        }
        /// <summary>
        /// Like RefReadEventive, reads Ref on each Invoke, but wraps the value in
        /// ConstantPointClosure before running it at point.
        /// </summary>
        [System.Serializable]
        internal sealed class RefReadPointFunc<T> : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Point, T> {
            public Microsoft.FSharp.Core.FSharpRef<T> Ref;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal RefReadPointFunc(Microsoft.FSharp.Core.FSharpRef<T> reference) {
                this.Ref = reference;
            }
            public override T Invoke(Simulation.Qualeto.Point point) {
                Simulation.Qualeto.Eventive<T> eventive;
                // Read at invocation time, so writes to Ref made before this call are visible.
                T value = this.Ref.contents;
                eventive = new Simulation.Qualeto.Eventive<T>(new ClosureFactory2.ConstantPointClosure<T>(value));
                return eventive.Invoke.Invoke(point);
            }
        }
        /// <summary>
        /// Same sequencing as SequenceThenEventive: First runs at point, then Second's result at
        /// the same point is returned.
        /// </summary>
        [System.Serializable]
        internal sealed class SequenceThenPointFunc<T> : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Point, T> {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.Eventive<Microsoft.FSharp.Core.Unit> First;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Simulation.Qualeto.Eventive<T> Second;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal SequenceThenPointFunc(Simulation.Qualeto.Eventive<Microsoft.FSharp.Core.Unit> first, Simulation.Qualeto.Eventive<T> second) {
                this.First = first;
                this.Second = second;
            }
            public override T Invoke(Simulation.Qualeto.Point point) {
                // Its unit result is discarded; only its effects matter to Second.
                this.First.Invoke.Invoke(point);
                return this.Second.Invoke.Invoke(point);
            }
        }
        [System.Serializable]
        internal sealed partial class TuplePairArrayStep3<TState, TItem> : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Point, Microsoft.FSharp.Core.Unit> {
            /// <summary>
            /// Third level of the pair fold. Each Array3's inner collection goes to a new
            /// TuplePairArrayStep2.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpFunc<TState, Microsoft.FSharp.Core.FSharpFunc<TItem, TState>> Bind;
            public System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>> Pair;
            public Microsoft.FSharp.Core.FSharpRef<TState> Ref;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public System.Collections.Generic.IEnumerable<Simulation.Qualeto.Results.Array3<Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Eventive<TItem>>>> Steps;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal TuplePairArrayStep3(Microsoft.FSharp.Core.FSharpFunc<TState, Microsoft.FSharp.Core.FSharpFunc<TItem, TState>> bind, System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>> pair, Microsoft.FSharp.Core.FSharpRef<TState> reference, System.Collections.Generic.IEnumerable<Simulation.Qualeto.Results.Array3<Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Eventive<TItem>>>> steps) {
                this.Bind = bind;
                this.Pair = pair;
                this.Ref = reference;
                this.Steps = steps;
            }
            public override global::Microsoft.FSharp.Core.Unit Invoke(global::Simulation.Qualeto.Point point) {
                foreach (var item in this.Steps) {
                    // Bind, Pair and Ref are passed on as the same objects, so the lower levels
                    // share this level's state.
                    new TuplePairArrayStep2<TState, TItem>(this.Bind, this.Pair, this.Ref, item.Array).Invoke(point);
                }
                return null;
            }
        }
        [System.Serializable]
        internal sealed partial class TuplePairArrayStep2<TState, TItem> : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Point, Microsoft.FSharp.Core.Unit> {
            /// <summary>
            /// Second level of the pair fold, delegating each Array2's inner collection to
            /// TuplePairArrayStep1.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpFunc<TState, Microsoft.FSharp.Core.FSharpFunc<TItem, TState>> Bind;
            public System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>> Pair;
            public Microsoft.FSharp.Core.FSharpRef<TState> Ref;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public System.Collections.Generic.IEnumerable<Simulation.Qualeto.Results.Array2<Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Eventive<TItem>>>> Steps;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal TuplePairArrayStep2(Microsoft.FSharp.Core.FSharpFunc<TState, Microsoft.FSharp.Core.FSharpFunc<TItem, TState>> bind, System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>> pair, Microsoft.FSharp.Core.FSharpRef<TState> reference, System.Collections.Generic.IEnumerable<Simulation.Qualeto.Results.Array2<Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Eventive<TItem>>>> steps) {
                this.Bind = bind;
                this.Pair = pair;
                this.Ref = reference;
                this.Steps = steps;
            }
            public override global::Microsoft.FSharp.Core.Unit Invoke(global::Simulation.Qualeto.Point point) {
                foreach (var item in this.Steps) {
                    new TuplePairArrayStep1<TState, TItem>(this.Bind, this.Pair, this.Ref, item.Array).Invoke(point);
                }
                return null;
            }
        }
        [System.Serializable]
        internal sealed partial class TuplePairArrayStep1<TState, TItem> : Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Point, Microsoft.FSharp.Core.Unit> {
            /// <summary>
            /// Innermost array level of the pair fold. Each Array1's inner collection is passed,
            /// together with Bind, Pair and the shared Ref, to ArrivalSequenceClosure.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpFunc<TState, Microsoft.FSharp.Core.FSharpFunc<TItem, TState>> Bind;
            public System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>> Pair;
            public Microsoft.FSharp.Core.FSharpRef<TState> Ref;
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public System.Collections.Generic.IEnumerable<Simulation.Qualeto.Results.Array1<Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Eventive<TItem>>>> Steps;
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal TuplePairArrayStep1(Microsoft.FSharp.Core.FSharpFunc<TState, Microsoft.FSharp.Core.FSharpFunc<TItem, TState>> bind, System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>> pair, Microsoft.FSharp.Core.FSharpRef<TState> reference, System.Collections.Generic.IEnumerable<Simulation.Qualeto.Results.Array1<Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Eventive<TItem>>>> steps) {
                this.Bind = bind;
                this.Pair = pair;
                this.Ref = reference;
                this.Steps = steps;
            }
            public override global::Microsoft.FSharp.Core.Unit Invoke(global::Simulation.Qualeto.Point point) {
                foreach (var item in this.Steps) {
                    // One ArrivalSequenceClosure is created and invoked for each Array1, in
                    // enumeration order and all at the same point.
                    new ArrivalSequenceClosure<TState, TItem>(this.Bind, this.Pair, this.Ref, item.Array).Invoke(point);
                }
                // Returns unit; any state produced below is held in Ref.
                return null;
            }
        }
    }
}
