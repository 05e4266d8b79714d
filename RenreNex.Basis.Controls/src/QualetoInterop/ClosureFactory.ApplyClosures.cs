/*
 * Supplies F# function objects that connect plain values, parameters, simulations, dynamics and
 * eventive computations to the Qualeto process and eventive types. The process-shaped closures
 * take a process id, continuation parameters and a point, and check the cancellation flag on the
 * continuation's id first: when it is set they clear it and jump to the cancel continuation,
 * otherwise they run their work and pass the outcome on. The apply closures turn a transact, or a
 * pair of transacts, into an Eventive holding a function and another holding its argument, then
 * join them with EventiveModule.Ap. The point closures adapt a constant, Parameter, Simulation or
 * Dynamics into a Point-to-value function so it can be wrapped as an Eventive argument.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop
{
    public static partial class ClosureFactory
    {
        internal sealed partial class BlockEventiveProc<T0, TResult> : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<TResult>, Point>, Unit>
        {
            /// <summary>
            /// Takes apart the four-tuple of transact, process id, continuation and point. The
            /// transact is used only to build the block's process through RunBlockEventive, and is
            /// not passed on. The resulting Proc then receives the other three items unchanged, so
            /// it continues with the same id, continuations and point.
            /// </summary>
            public override Unit Invoke(Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<TResult>, Point> args)
            {
                Transact<FSharpMap<string, object>> transact = args.Item1;
                ProcId processId = args.Item2;
                ContParams<TResult> continuation = args.Item3;
                Point point = args.Item4;
                // Cancellation is checked before the block is run, so a cancelled process never
                // starts it. Deactivating first means the request is used once, and the cancel
                // continuation is then called at the current point in place of any normal result.
                if (continuation.Aux.Id.CancellationActivated)
                {
                    continuation.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast(continuation.Aux.CCont, null, point);
                }
                else
                {
                    Proc<TResult> process = ClosureFactory.RunBlockEventive<T0, TResult>(this.EventiveFunction, this.Block, transact);
                    return process.Invoke.Invoke(new Tuple<ProcId, ContParams<TResult>, Point>(processId, continuation, point));
                }
            }
        }

        /// <summary>
        /// Runs an Eventive that yields a function inside a process step, and sends an exception it
        /// throws to the process's error continuation instead of letting it escape.
        /// </summary>
        [Serializable]
        internal sealed class ContinuationTryClosure<TArg, TResult> : FSharpFunc<Tuple<ProcId, ContParams<FSharpFunc<TArg, TResult>>, Point>, Unit>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Eventive<FSharpFunc<TArg, TResult>> Computation;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ContinuationTryClosure(Eventive<FSharpFunc<TArg, TResult>> computation)
            {
                this.Computation = computation;
            }

            /// <summary>
            /// The process id in Item1 is not needed here; only the continuation and the point are
            /// read.
            /// </summary>
            public override Unit Invoke(Tuple<ProcId, ContParams<FSharpFunc<TArg, TResult>>, Point> args)
            {
                ContParams<FSharpFunc<TArg, TResult>> continuation = args.Item2;
                Point point = args.Item3;
                if (continuation.Aux.Id.CancellationActivated)
                {
                    continuation.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast(continuation.Aux.CCont, null, point);
                }
                else
                {
                    // Both locals start at their defaults, so after the try block a null caught
                    // value means the computation finished without throwing.
                    FSharpFunc<TArg, TResult> result = default(FSharpFunc<TArg, TResult>);
                    Exception caught = default(Exception);
                    Exception error;
                    try
                    {
                        result = this.Computation.Invoke.Invoke(point);
                    }
                    catch (Exception ex)
                    {
                        // A RuntimeWrappedException carries an object that was thrown but is not
                        // itself an Exception; the object inside it is taken out so the error
                        // continuation gets what was actually thrown.
                        object unwrapped = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException : ex;
                        error = (Exception)unwrapped;
                        caught = error;
                    }

                    // The continuations are called outside the try block, so an exception thrown
                    // by Cont itself is not caught here and does not get redirected to ECont.
                    error = caught;
                    if (error == null)
                    {
                        return FSharpFunc<FSharpFunc<TArg, TResult>, Point>.InvokeFast(continuation.Cont, result, point);
                    }
                    else
                    {
                        return FSharpFunc<Exception, Point>.InvokeFast(continuation.Aux.ECont, error, point);
                    }
                }
            }
        }

        /// <summary>
        /// A curried two-argument function from an eventive source and a transact to an Eventive of
        /// the result; the OptimizedClosures base lets F# callers pass both arguments in one call.
        /// The factory and the source get the same transact, so the function and its argument are
        /// both built for that one transact.
        /// </summary>
        [Serializable]
        internal sealed class ApplyEventiveClosure<TArg, TResult> : OptimizedClosures.FSharpFunc<FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<TArg>>, Transact<FSharpMap<string, object>>, Eventive<TResult>>
        {
            public FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<FSharpFunc<TArg, TResult>>> Factory;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ApplyEventiveClosure(FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<FSharpFunc<TArg, TResult>>> factory)
            {
                this.Factory = factory;
            }

            public override Eventive<TResult> Invoke(FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<TArg>> source, Transact<FSharpMap<string, object>> transact)
            {
                // Ap takes the Eventive of the function first and the Eventive of the argument
                // second, and yields an Eventive of the function applied to the argument.
                return EventiveModule.Ap<TArg, TResult>(this.Factory.Invoke(transact), source.Invoke(transact));
            }
        }

        /// <summary>
        /// Works like ApplyEventiveClosure, but the transacts come as a pair and the two sides do
        /// not read the same thing from it.
        /// </summary>
        [Serializable]
        internal sealed class ApplyTupleEventiveClosure<TArg, TResult> : OptimizedClosures.FSharpFunc<FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TArg>>, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TResult>>
        {
            public FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<FSharpFunc<TArg, TResult>>> Factory;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ApplyTupleEventiveClosure(FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<FSharpFunc<TArg, TResult>>> factory)
            {
                this.Factory = factory;
            }

            public override Eventive<TResult> Invoke(FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TArg>> source, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> pair)
            {
                // The factory gets only the first transact of the pair, while the source gets the
                // whole pair; for a pair (a, b) that is Factory(a) and source((a, b)).
                Transact<FSharpMap<string, object>> first = pair.Item1;
                return EventiveModule.Ap<TArg, TResult>(this.Factory.Invoke(first), source.Invoke(pair));
            }
        }

        /// <summary>
        /// Treats a plain value as the argument: it is wrapped in an Eventive that returns the same
        /// value at every point, and the factory gets the whole pair of transacts.
        /// </summary>
        [Serializable]
        internal sealed class ApplyPairParameterClosure<TArg, TResult> : OptimizedClosures.FSharpFunc<TArg, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TResult>>
        {
            public FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<FSharpFunc<TArg, TResult>>> Factory;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ApplyPairParameterClosure(FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<FSharpFunc<TArg, TResult>>> factory)
            {
                this.Factory = factory;
            }

            public override Eventive<TResult> Invoke(TArg value, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> pair)
            {
                Eventive<TArg> argument = new Eventive<TArg>(new ConstantPointClosure<TArg>(value));
                return EventiveModule.Ap<TArg, TResult>(this.Factory.Invoke(pair), argument);
            }
        }

        /// <summary>
        /// A Point function that ignores its point and always returns the value given at
        /// construction, so an ordinary value can be used as an Eventive.
        /// </summary>
        [Serializable]
        internal sealed class ConstantPointClosure<TValue> : FSharpFunc<Point, TValue>
        {
            public TValue Value;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ConstantPointClosure(TValue value)
            {
                this.Value = value;
            }

            public override TValue Invoke(Point point)
            {
                return this.Value;
            }
        }

        /// <summary>
        /// Uses a Parameter as the argument by wrapping it with ParameterPointClosure, so its value
        /// is read when the eventive runs and not when this closure is built.
        /// </summary>
        [Serializable]
        internal sealed class ParameterApplyClosure<TArg, TResult> : OptimizedClosures.FSharpFunc<Parameter<TArg>, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TResult>>
        {
            public FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<FSharpFunc<TArg, TResult>>> Factory;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ParameterApplyClosure(FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<FSharpFunc<TArg, TResult>>> factory)
            {
                this.Factory = factory;
            }

            public override Eventive<TResult> Invoke(Parameter<TArg> parameter, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> pair)
            {
                Eventive<TArg> argument = new Eventive<TArg>(new ParameterPointClosure<TArg>(parameter));
                return EventiveModule.Ap<TArg, TResult>(this.Factory.Invoke(pair), argument);
            }
        }

        /// <summary>
        /// Evaluates the Parameter with only the Run taken from the point, so all points in one run
        /// see the value the parameter gives for that run.
        /// </summary>
        [Serializable]
        internal sealed class ParameterPointClosure<TValue> : FSharpFunc<Point, TValue>
        {
            public Parameter<TValue> Source;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ParameterPointClosure(Parameter<TValue> source)
            {
                this.Source = source;
            }

            public override TValue Invoke(Point point)
            {
                return this.Source.Invoke.Invoke(point.Run);
            }
        }

        /// <summary>
        /// Same as ParameterApplyClosure, with a Simulation as the argument, turned into an
        /// Eventive by SimulationPointClosure.
        /// </summary>
        [Serializable]
        internal sealed class SimulationApplyClosure<TArg, TResult> : OptimizedClosures.FSharpFunc<Simulation<TArg>, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TResult>>
        {
            public FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<FSharpFunc<TArg, TResult>>> Factory;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal SimulationApplyClosure(FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<FSharpFunc<TArg, TResult>>> factory)
            {
                this.Factory = factory;
            }

            public override Eventive<TResult> Invoke(Simulation<TArg> simulation, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> pair)
            {
                Eventive<TArg> argument = new Eventive<TArg>(new SimulationPointClosure<TArg>(simulation));
                return EventiveModule.Ap<TArg, TResult>(this.Factory.Invoke(pair), argument);
            }
        }

        /// <summary>
        /// Like ParameterPointClosure, passes only point.Run to the Simulation, so the point's time
        /// plays no part in the result.
        /// </summary>
        [Serializable]
        internal sealed class SimulationPointClosure<TValue> : FSharpFunc<Point, TValue>
        {
            public Simulation<TValue> Model;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal SimulationPointClosure(Simulation<TValue> model)
            {
                this.Model = model;
            }

            public override TValue Invoke(Point point)
            {
                return this.Model.Invoke.Invoke(point.Run);
            }
        }

        /// <summary>
        /// Same as ParameterApplyClosure, with a Dynamics as the argument, wrapped by
        /// DynamicsPointClosure.
        /// </summary>
        [Serializable]
        internal sealed class DynamicsApplyClosure<TArg, TResult> : OptimizedClosures.FSharpFunc<Dynamics<TArg>, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TResult>>
        {
            public FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<FSharpFunc<TArg, TResult>>> Factory;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal DynamicsApplyClosure(FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<FSharpFunc<TArg, TResult>>> factory)
            {
                this.Factory = factory;
            }

            public override Eventive<TResult> Invoke(Dynamics<TArg> dynamics, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> pair)
            {
                Eventive<TArg> argument = new Eventive<TArg>(new DynamicsPointClosure<TArg>(dynamics));
                return EventiveModule.Ap<TArg, TResult>(this.Factory.Invoke(pair), argument);
            }
        }

        /// <summary>
        /// Unlike the Parameter and Simulation closures, this one passes the whole point to the
        /// Dynamics, so the value can change with time within a run.
        /// </summary>
        [Serializable]
        internal sealed class DynamicsPointClosure<TValue> : FSharpFunc<Point, TValue>
        {
            public Dynamics<TValue> Signal;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal DynamicsPointClosure(Dynamics<TValue> signal)
            {
                this.Signal = signal;
            }

            public override TValue Invoke(Point point)
            {
                return this.Signal.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// The reverse of ApplyTupleEventiveClosure: the factory gets the whole pair, while the
        /// source, which accepts a single transact, gets only the first one.
        /// </summary>
        [Serializable]
        internal sealed class ApplyTupleFirstClosure<TArg, TResult> : OptimizedClosures.FSharpFunc<FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<TArg>>, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TResult>>
        {
            public FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<FSharpFunc<TArg, TResult>>> Factory;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ApplyTupleFirstClosure(FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<FSharpFunc<TArg, TResult>>> factory)
            {
                this.Factory = factory;
            }

            public override Eventive<TResult> Invoke(FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<TArg>> source, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> pair)
            {
                // For a pair (a, b) this gives Factory((a, b)) and source(a); the second transact
                // is seen only by the factory.
                Transact<FSharpMap<string, object>> first = pair.Item1;
                return EventiveModule.Ap<TArg, TResult>(this.Factory.Invoke(pair), source.Invoke(first));
            }
        }

        /// <summary>
        /// Both the factory and the source get the same pair of transacts, unchanged and in its
        /// original order.
        /// </summary>
        [Serializable]
        internal sealed class ApplyTupleSwapClosure<TArg, TResult> : OptimizedClosures.FSharpFunc<FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TArg>>, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TResult>>
        {
            public FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<FSharpFunc<TArg, TResult>>> Factory;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ApplyTupleSwapClosure(FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<FSharpFunc<TArg, TResult>>> factory)
            {
                this.Factory = factory;
            }

            public override Eventive<TResult> Invoke(FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TArg>> source, Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> pair)
            {
                return EventiveModule.Ap<TArg, TResult>(this.Factory.Invoke(pair), source.Invoke(pair));
            }
        }

        /// <summary>
        /// A Run function that ignores the run and returns the stored value, so a constant can be
        /// used where a run-based function is expected.
        /// </summary>
        [Serializable]
        internal sealed class RunConstantFunction<TValue> : FSharpFunc<Run, TValue>
        {
            public TValue Value;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal RunConstantFunction(TValue value)
            {
                this.Value = value;
            }

            public override TValue Invoke(Run run)
            {
                return this.Value;
            }
        }

        /// <summary>
        /// Like RunConstantFunction, it returns the stored value for every run and never reads the
        /// Run argument.
        /// </summary>
        [Serializable]
        internal sealed class RunSimulationClosure<TValue> : FSharpFunc<Run, TValue>
        {
            public TValue Value;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal RunSimulationClosure(TValue value)
            {
                this.Value = value;
            }

            public override TValue Invoke(Run run)
            {
                return this.Value;
            }
        }

        /// <summary>
        /// Like ConstantPointClosure, it returns the stored value at any point without reading the
        /// point.
        /// </summary>
        [Serializable]
        internal sealed class PointConstantFunction<TValue> : FSharpFunc<Point, TValue>
        {
            public TValue Value;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal PointConstantFunction(TValue value)
            {
                this.Value = value;
            }

            public override TValue Invoke(Point point)
            {
                return this.Value;
            }
        }

        /// <summary>
        /// A block process step that hands a stored value on. It checks for cancellation like the
        /// other process closures, and otherwise builds a Proc from the value and the transact
        /// through ValueProc.
        /// </summary>
        [Serializable]
        internal sealed class BlockProcClosure<TValue> : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<TValue>, Point>, Unit>
        {
            public TValue Value;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal BlockProcClosure(TValue value)
            {
                this.Value = value;
            }

            public override Unit Invoke(Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<TValue>, Point> args)
            {
                Transact<FSharpMap<string, object>> transact = args.Item1;
                ProcId processId = args.Item2;
                ContParams<TValue> continuation = args.Item3;
                Point point = args.Item4;
                if (continuation.Aux.Id.CancellationActivated)
                {
                    continuation.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast(continuation.Aux.CCont, null, point);
                }
                else
                {
                    // The transact is used only to build the Proc; the Proc itself then receives
                    // the remaining id, continuation and point.
                    Proc<TValue> process = ClosureFactory.ValueProc<TValue>(this.Value, transact);
                    return process.Invoke.Invoke(new Tuple<ProcId, ContParams<TValue>, Point>(processId, continuation, point));
                }
            }
        }

        /// <summary>
        /// A process step that returns a fixed value. Unless cancellation is pending, it passes the
        /// stored value straight to the normal continuation at the current point.
        /// </summary>
        [Serializable]
        internal sealed class ContinuationInvokeClosure<TValue> : FSharpFunc<Tuple<ProcId, ContParams<TValue>, Point>, Unit>
        {
            public TValue Value;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ContinuationInvokeClosure(TValue value)
            {
                this.Value = value;
            }

            public override Unit Invoke(Tuple<ProcId, ContParams<TValue>, Point> args)
            {
                ContParams<TValue> continuation = args.Item2;
                Point point = args.Item3;
                if (continuation.Aux.Id.CancellationActivated)
                {
                    continuation.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast(continuation.Aux.CCont, null, point);
                }
                else
                {
                    return FSharpFunc<TValue, Point>.InvokeFast(continuation.Cont, this.Value, point);
                }
            }
        }

        /// <summary>
        /// Given a transact, makes an Eventive that feeds the fixed Operand and the eventive built
        /// from Argument into the curried Combiner.
        /// </summary>
        [Serializable]
        internal sealed class EventiveBindClosure<TFirst, TSecond, TResult> : FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<TResult>>
        {
            public FSharpFunc<TFirst, FSharpFunc<TSecond, TResult>> Combiner;
            public FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<TSecond>> Argument;
            public TFirst Operand;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal EventiveBindClosure(FSharpFunc<TFirst, FSharpFunc<TSecond, TResult>> combiner, FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<TSecond>> argument, TFirst operand)
            {
                this.Combiner = combiner;
                this.Argument = argument;
                this.Operand = operand;
            }

            public override Eventive<TResult> Invoke(Transact<FSharpMap<string, object>> transact)
            {
                // The Operand goes in as an Eventive that does not depend on the point, and the
                // Argument is built from the transact given here; Lift2 then gives Combiner the
                // Operand first and the Argument's value second.
                return EventiveModule.Lift2<TFirst, TSecond, TResult>(this.Combiner, new Eventive<TFirst>(new ConstantPointFunc3<TFirst>(this.Operand)), this.Argument.Invoke(transact));
            }
        }

        [Serializable]
        internal sealed partial class ConstantPointFunc3<T0> : FSharpFunc<Point, T0>
        {
            public T0 Value;
        }
    }
}
