/*
 * Builds F# function objects that let C# code hand curried combiners and process steps to the
 * Qualeto simulation library. Most closures take a Transact over a string-keyed map, or a pair of
 * such Transacts, and call a stored function to get an Eventive for the first operand. They get a
 * second Eventive either from a small Point reader over a Parameter, Simulation, Dynamics or
 * constant, or by calling another stored function, and join the two with EventiveModule.Lift2 and
 * the stored combiner. The readers differ only in what they pass on: Parameter and Simulation
 * readers pass the Point's Run, Dynamics readers pass the Point itself, and the constant reader
 * ignores it. Two further closures run a process step: they first honour a pending cancellation,
 * then either delegate to a Proc built by ToProc or evaluate an Eventive body and pass its value
 * or error to the matching continuation.
 */
using System;
using System.Runtime;
using System.Numerics;
using System.Dynamic;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop
{
    public static partial class ClosureFactory
    {
        internal sealed partial class EventiveParameterLeftClosure<T0, T1, TResult> : FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<TResult>>
        {
            /// <summary>
            /// Stores the curried combiner, the Parameter read as the second operand and the
            /// producer that turns a Transact into the first operand's Eventive.
            /// </summary>
            internal EventiveParameterLeftClosure(FSharpFunc<T0, FSharpFunc<T1, TResult>> combiner, Parameter<T1> parameter, FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T0>> producer)
            {
                Combiner = combiner;
                Parameter = parameter;
                Producer = producer;
            }

            public override Eventive<TResult> Invoke(Transact<FSharpMap<string, object>> transact)
            {
                // The producer's Eventive is the first Lift2 operand and the Parameter, read at
                // the current Point's Run, is the second, so the combiner receives the produced
                // value before the parameter value.
                return EventiveModule.Lift2<T0, T1, TResult>(Combiner, Producer.Invoke(transact), new Eventive<T1>(new ParameterPointReader<T1>(Parameter)));
            }
        }

        /// <summary>
        /// Adapts a Parameter to the Point-to-value shape an Eventive wraps, so a run-level value
        /// can sit beside event-level values in Lift2.
        /// </summary>
        internal sealed class ParameterPointReader<T> : FSharpFunc<Point, T>
        {
            public Parameter<T> Parameter;

            internal ParameterPointReader(Parameter<T> parameter)
            {
                Parameter = parameter;
            }

            public override T Invoke(Point point)
            {
                // A Parameter is read from the Run, not the full Point, so every Point in the same
                // run yields the value that the Parameter gives for that Run.
                return Parameter.Invoke.Invoke(point.Run);
            }
        }

        /// <summary>
        /// Combines an Eventive taken from a Transact with a Simulation value read from the current
        /// run.
        /// </summary>
        internal sealed class EventiveSimulationLeftClosure<TFirst, TSecond, TResult> : FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<TResult>>
        {
            /// <summary>
            /// Curried two-argument function: it takes the TFirst value, then the TSecond value,
            /// and returns the result.
            /// </summary>
            public FSharpFunc<TFirst, FSharpFunc<TSecond, TResult>> Combiner;
            public Simulation<TSecond> Simulation;
            public FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<TFirst>> SourceEventive;

            internal EventiveSimulationLeftClosure(FSharpFunc<TFirst, FSharpFunc<TSecond, TResult>> combiner, Simulation<TSecond> simulation, FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<TFirst>> sourceEventive)
            {
                Combiner = combiner;
                Simulation = simulation;
                SourceEventive = sourceEventive;
            }

            public override Eventive<TResult> Invoke(Transact<FSharpMap<string, object>> transact)
            {
                // A new SimulationPointReader is built on each Invoke around the same stored
                // Simulation, and its Eventive is the second operand of Lift2.
                return EventiveModule.Lift2<TFirst, TSecond, TResult>(Combiner, SourceEventive.Invoke(transact), new Eventive<TSecond>(new SimulationPointReader<TSecond>(Simulation)));
            }
        }

        /// <summary>
        /// Adapts a Simulation to a Point-to-value function by reading it at the Point's Run.
        /// </summary>
        internal sealed class SimulationPointReader<T> : FSharpFunc<Point, T>
        {
            public Simulation<T> Simulation;

            internal SimulationPointReader(Simulation<T> simulation)
            {
                Simulation = simulation;
            }

            public override T Invoke(Point point)
            {
                // Only point.Run reaches the Simulation, so it cannot see the Point's time or
                // other fields.
                return Simulation.Invoke.Invoke(point.Run);
            }
        }

        /// <summary>
        /// Same shape as the Parameter and Simulation closures, but the second operand is a
        /// Dynamics.
        /// </summary>
        internal sealed class DynamicsLift2<TFirst, TSecond, TResult> : FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<TResult>>
        {
            public FSharpFunc<TFirst, FSharpFunc<TSecond, TResult>> Combiner;
            public Dynamics<TSecond> Dynamics;
            public FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<TFirst>> SourceEventive;

            internal DynamicsLift2(FSharpFunc<TFirst, FSharpFunc<TSecond, TResult>> combiner, Dynamics<TSecond> dynamics, FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<TFirst>> sourceEventive)
            {
                Combiner = combiner;
                Dynamics = dynamics;
                SourceEventive = sourceEventive;
            }

            public override Eventive<TResult> Invoke(Transact<FSharpMap<string, object>> transact)
            {
                // The Dynamics is wrapped through DynamicsPointReader, which passes the whole
                // Point, so the second operand can depend on the Point as well as its run.
                return EventiveModule.Lift2<TFirst, TSecond, TResult>(Combiner, SourceEventive.Invoke(transact), new Eventive<TSecond>(new DynamicsPointReader<TSecond>(Dynamics)));
            }
        }

        /// <summary>
        /// Adapts a Dynamics to a Point-to-value function by handing it the Point unchanged.
        /// </summary>
        internal sealed class DynamicsPointReader<T> : FSharpFunc<Point, T>
        {
            public Dynamics<T> Dynamics;

            internal DynamicsPointReader(Dynamics<T> dynamics)
            {
                Dynamics = dynamics;
            }

            public override T Invoke(Point point)
            {
                return Dynamics.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// Process step that takes a Transact, a ProcId, continuation parameters and a Point as one
        /// tuple and runs the stored Eventive-producing function as a process for that Transact.
        /// </summary>
        internal sealed class BlockLeftClosure<T> : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<T>, Point>, Unit>
        {
            public FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T>> Process;

            internal BlockLeftClosure(FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T>> process)
            {
                Process = process;
            }

            /// <summary>
            /// Returns Unit: the result travels through a continuation inside contParams, not
            /// through the return value.
            /// </summary>
            public override Unit Invoke(Tuple<Transact<FSharpMap<string, object>>, ProcId, ContParams<T>, Point> args)
            {
                Transact<FSharpMap<string, object>> transact = args.Item1;
                ProcId procId = args.Item2;
                ContParams<T> contParams = args.Item3;
                Point point = args.Item4;
                // A pending cancellation on the process id is consumed here: it is switched off
                // before the cancellation continuation runs, so the same request cannot fire a
                // second time.
                if (contParams.Aux.Id.CancellationActivated)
                {
                    contParams.Aux.Id.DeactivateCancellation();
                    // Passes null as the Unit argument together with the current Point to the
                    // cancellation continuation, and the stored Process is never called on this
                    // path.
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
                }
                // The Proc is built anew on each call from the stored Process and this call's
                // Transact, then run with the unchanged procId, contParams and point.
                Proc<T> proc = ToProc<T>(Process, transact);
                return proc.Invoke.Invoke(new Tuple<ProcId, ContParams<T>, Point>(procId, contParams, point));
            }
        }

        /// <summary>
        /// Runs a ready Eventive body as one process step and sends its outcome to the success or
        /// error continuation.
        /// </summary>
        internal sealed class ProcessEventiveRunner<T> : FSharpFunc<Tuple<ProcId, ContParams<T>, Point>, Unit>
        {
            public Eventive<T> Body;

            internal ProcessEventiveRunner(Eventive<T> body)
            {
                Body = body;
            }

            public override Unit Invoke(Tuple<ProcId, ContParams<T>, Point> args)
            {
                ContParams<T> contParams = args.Item2;
                Point point = args.Item3;
                // Same cancellation rule as in BlockLeftClosure: the flag is cleared first, and
                // the body is not evaluated at all.
                if (contParams.Aux.Id.CancellationActivated)
                {
                    contParams.Aux.Id.DeactivateCancellation();
                    return FSharpFunc<Unit, Point>.InvokeFast<Unit>(contParams.Aux.CCont, null, point);
                }
                // Starts from default(T) so that the value is assigned on both paths of the try
                // block; it is only passed on when no error was caught.
                T value = default(T);
                Exception error = null;
                try
                {
                    // Evaluates the body at the given Point; only this call sits in the try block.
                    value = Body.Invoke.Invoke(point);
                }
                catch (Exception e)
                {
                    // RuntimeWrappedException carries an object thrown that does not derive from
                    // Exception; the wrapped object is passed on in its place, and any other
                    // exception is passed on as it is.
                    error = e is RuntimeWrappedException wrapped ? (Exception)wrapped.WrappedException : e;
                }
                // The continuations are called outside the try block, so an exception thrown by
                // Cont is not caught here and is not sent to ECont.
                if (error == null)
                {
                    return FSharpFunc<T, Point>.InvokeFast<Unit>(contParams.Cont, value, point);
                }
                // Reached only when the body threw; for example, an InvalidOperationException from
                // the body arrives at ECont as that same object together with the Point.
                return FSharpFunc<Exception, Point>.InvokeFast<Unit>(contParams.Aux.ECont, error, point);
            }
        }

        /// <summary>
        /// Combines two Eventives that are both built from the same Transact.
        /// </summary>
        internal sealed class EventiveBlockLeftClosure<TFirst, TSecond, TResult> : FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<TResult>>
        {
            public FSharpFunc<TFirst, FSharpFunc<TSecond, TResult>> Combiner;
            public FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<TSecond>> SecondEventive;
            public FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<TFirst>> FirstEventive;

            /// <summary>
            /// The constructor takes the second operand's function before the first; Invoke still
            /// passes FirstEventive to Lift2 first.
            /// </summary>
            internal EventiveBlockLeftClosure(FSharpFunc<TFirst, FSharpFunc<TSecond, TResult>> combiner, FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<TSecond>> secondEventive, FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<TFirst>> firstEventive)
            {
                Combiner = combiner;
                SecondEventive = secondEventive;
                FirstEventive = firstEventive;
            }

            public override Eventive<TResult> Invoke(Transact<FSharpMap<string, object>> transact)
            {
                // Both stored functions receive the same transact, and the combiner gets
                // FirstEventive's value as its first argument.
                return EventiveModule.Lift2<TFirst, TSecond, TResult>(Combiner, FirstEventive.Invoke(transact), SecondEventive.Invoke(transact));
            }
        }

        /// <summary>
        /// Takes a pair of Transacts: the first operand sees only the first Transact, while the
        /// second operand sees the whole pair.
        /// </summary>
        internal sealed class EventivePairLeftClosure<TFirst, TSecond, TResult> : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TResult>>
        {
            public FSharpFunc<TFirst, FSharpFunc<TSecond, TResult>> Combiner;
            public FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TSecond>> PairEventive;
            public FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<TFirst>> FirstEventive;

            internal EventivePairLeftClosure(FSharpFunc<TFirst, FSharpFunc<TSecond, TResult>> combiner, FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TSecond>> pairEventive, FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<TFirst>> firstEventive)
            {
                Combiner = combiner;
                PairEventive = pairEventive;
                FirstEventive = firstEventive;
            }

            public override Eventive<TResult> Invoke(Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> pair)
            {
                // Only Item1 goes to FirstEventive; Item2 reaches the result only through
                // PairEventive.
                Transact<FSharpMap<string, object>> first = pair.Item1;
                return EventiveModule.Lift2<TFirst, TSecond, TResult>(Combiner, FirstEventive.Invoke(first), PairEventive.Invoke(pair));
            }
        }

        /// <summary>
        /// Combines an Eventive built from a pair of Transacts with a fixed TSecond value.
        /// </summary>
        internal sealed class EventivePairGuardClosure<TFirst, TSecond, TResult> : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TResult>>
        {
            public FSharpFunc<TFirst, FSharpFunc<TSecond, TResult>> Combiner;
            /// <summary>
            /// Fixed second operand, captured when the closure is built and passed to the combiner
            /// on every Invoke.
            /// </summary>
            public TSecond ConstantValue;
            public FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TFirst>> PairEventive;

            internal EventivePairGuardClosure(FSharpFunc<TFirst, FSharpFunc<TSecond, TResult>> combiner, TSecond constantValue, FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TFirst>> pairEventive)
            {
                Combiner = combiner;
                ConstantValue = constantValue;
                PairEventive = pairEventive;
            }

            public override Eventive<TResult> Invoke(Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> pair)
            {
                // The constant enters through ConstantPointReader, so with a combiner that adds
                // its arguments and a stored value of 4, a pair Eventive that yields 3 leads to a
                // combined value of 7.
                return EventiveModule.Lift2<TFirst, TSecond, TResult>(Combiner, PairEventive.Invoke(pair), new Eventive<TSecond>(new ConstantPointReader<TSecond>(ConstantValue)));
            }
        }

        /// <summary>
        /// Point-to-value function that returns the stored value and ignores the Point.
        /// </summary>
        internal sealed class ConstantPointReader<T> : FSharpFunc<Point, T>
        {
            public T Value;

            internal ConstantPointReader(T value)
            {
                Value = value;
            }

            public override T Invoke(Point point)
            {
                // The same stored value is returned for any Point, including one from a different
                // run.
                return Value;
            }
        }

        /// <summary>
        /// Pair-input counterpart of EventiveParameterLeftClosure: the first operand comes from the
        /// whole Transact pair and the second from a Parameter.
        /// </summary>
        internal sealed class EventivePairParameterGuardClosure<TFirst, TSecond, TResult> : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TResult>>
        {
            public FSharpFunc<TFirst, FSharpFunc<TSecond, TResult>> Combiner;
            public Parameter<TSecond> Parameter;
            public FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TFirst>> PairEventive;

            internal EventivePairParameterGuardClosure(FSharpFunc<TFirst, FSharpFunc<TSecond, TResult>> combiner, Parameter<TSecond> parameter, FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TFirst>> pairEventive)
            {
                Combiner = combiner;
                Parameter = parameter;
                PairEventive = pairEventive;
            }

            public override Eventive<TResult> Invoke(Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> pair)
            {
                // ParameterRunReader reads the Parameter at point.Run, the same way
                // ParameterPointReader does.
                return EventiveModule.Lift2<TFirst, TSecond, TResult>(Combiner, PairEventive.Invoke(pair), new Eventive<TSecond>(new ParameterRunReader<TSecond>(Parameter)));
            }
        }

        /// <summary>
        /// Adapts a Parameter to a Point-to-value function by reading it at the Point's Run.
        /// </summary>
        internal sealed class ParameterRunReader<T> : FSharpFunc<Point, T>
        {
            public Parameter<T> Parameter;

            internal ParameterRunReader(Parameter<T> parameter)
            {
                Parameter = parameter;
            }

            public override T Invoke(Point point)
            {
                // The Point's own fields other than Run do not reach the Parameter.
                return Parameter.Invoke.Invoke(point.Run);
            }
        }

        /// <summary>
        /// Pair-input counterpart of EventiveSimulationLeftClosure: the first operand comes from
        /// the whole Transact pair and the second from a Simulation.
        /// </summary>
        internal sealed class EventivePairSimulationGuardClosure<TFirst, TSecond, TResult> : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TResult>>
        {
            public FSharpFunc<TFirst, FSharpFunc<TSecond, TResult>> Combiner;
            public Simulation<TSecond> Simulation;
            public FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TFirst>> PairEventive;

            internal EventivePairSimulationGuardClosure(FSharpFunc<TFirst, FSharpFunc<TSecond, TResult>> combiner, Simulation<TSecond> simulation, FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TFirst>> pairEventive)
            {
                Combiner = combiner;
                Simulation = simulation;
                PairEventive = pairEventive;
            }

            public override Eventive<TResult> Invoke(Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> pair)
            {
                // Wraps the Simulation through SimulationRunReader, which reads it at the current
                // Point's Run.
                return EventiveModule.Lift2<TFirst, TSecond, TResult>(Combiner, PairEventive.Invoke(pair), new Eventive<TSecond>(new SimulationRunReader<TSecond>(Simulation)));
            }
        }

        /// <summary>
        /// Adapts a Simulation to a Point-to-value function by reading it at the Point's Run.
        /// </summary>
        internal sealed class SimulationRunReader<T> : FSharpFunc<Point, T>
        {
            public Simulation<T> Simulation;

            internal SimulationRunReader(Simulation<T> simulation)
            {
                Simulation = simulation;
            }

            public override T Invoke(Point point)
            {
                return Simulation.Invoke.Invoke(point.Run);
            }
        }

        /// <summary>
        /// Pair-input counterpart of DynamicsLift2: the first operand comes from the whole Transact
        /// pair and the second from a Dynamics.
        /// </summary>
        internal sealed class EventivePairDynamicsGuardClosure<TFirst, TSecond, TResult> : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TResult>>
        {
            public FSharpFunc<TFirst, FSharpFunc<TSecond, TResult>> Combiner;
            public Dynamics<TSecond> Dynamics;
            public FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TFirst>> PairEventive;

            internal EventivePairDynamicsGuardClosure(FSharpFunc<TFirst, FSharpFunc<TSecond, TResult>> combiner, Dynamics<TSecond> dynamics, FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TFirst>> pairEventive)
            {
                Combiner = combiner;
                Dynamics = dynamics;
                PairEventive = pairEventive;
            }

            public override Eventive<TResult> Invoke(Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> pair)
            {
                // The Dynamics gets the full Point through DynamicsRunReader, not only its Run.
                return EventiveModule.Lift2<TFirst, TSecond, TResult>(Combiner, PairEventive.Invoke(pair), new Eventive<TSecond>(new DynamicsRunReader<TSecond>(Dynamics)));
            }
        }

        /// <summary>
        /// Adapts a Dynamics to a Point-to-value function by handing it the Point unchanged.
        /// </summary>
        internal sealed class DynamicsRunReader<T> : FSharpFunc<Point, T>
        {
            public Dynamics<T> Dynamics;

            internal DynamicsRunReader(Dynamics<T> dynamics)
            {
                Dynamics = dynamics;
            }

            public override T Invoke(Point point)
            {
                return Dynamics.Invoke.Invoke(point);
            }
        }

        /// <summary>
        /// The first operand is built from the whole Transact pair and the second from a function
        /// that accepts a single Transact.
        /// </summary>
        internal sealed class EventivePairEventiveGuardClosure<TFirst, TSecond, TResult> : FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TResult>>
        {
            public FSharpFunc<TFirst, FSharpFunc<TSecond, TResult>> Combiner;
            public FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<TSecond>> SecondEventive;
            public FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TFirst>> FirstEventive;

            /// <summary>
            /// As in EventiveBlockLeftClosure, the second operand's function comes before the first
            /// in the argument list.
            /// </summary>
            internal EventivePairEventiveGuardClosure(FSharpFunc<TFirst, FSharpFunc<TSecond, TResult>> combiner, FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<TSecond>> secondEventive, FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TFirst>> firstEventive)
            {
                Combiner = combiner;
                SecondEventive = secondEventive;
                FirstEventive = firstEventive;
            }

            public override Eventive<TResult> Invoke(Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>> pair)
            {
                // Item1 feeds only SecondEventive; FirstEventive receives the full pair, so the
                // roles are the reverse of those in EventivePairLeftClosure.
                Transact<FSharpMap<string, object>> first = pair.Item1;
                return EventiveModule.Lift2<TFirst, TSecond, TResult>(Combiner, FirstEventive.Invoke(pair), SecondEventive.Invoke(first));
            }
        }
    }
}
