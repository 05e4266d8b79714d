/*
 * Combines two Cell values with a curried two-argument F# function and returns a Cell whose kind
 * is the wider of the two operand kinds. Each Cell is a tagged union whose case holds a Boxed
 * value. Only the scalar box (tag 0) is accepted, and any other box raises NumericException. The
 * outer switch unpacks the left operand and the inner switch unpacks the right one. The narrower
 * operand is then wrapped into the wider kind's type, and a module Lift2 or a closure class builds
 * the result, which local helpers rebox as a scalar Cell.
 */
using System;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;
using TransactMap = Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>;

#nullable enable

namespace QualetoInterop
{
    public static partial class ClosureFactory
    {
        /// <summary>
        /// The result kind follows an order seen across the branches: constant, parameter,
        /// simulation, dynamics, eventive, then eventive pair. Block outranks every kind except
        /// eventive pair, and the two cannot be combined in either operand position. For example, a
        /// Parameter left with a Dynamics right yields a Dynamics cell, and a Block left with an
        /// Eventive right yields a Block cell.
        /// </summary>
        public static Cell<TResult> LiftBinary<TLeft, TRight, TResult>(
            FSharpFunc<TLeft, FSharpFunc<TRight, TResult>> func,
            Cell<TLeft> left, Cell<TRight> right)
        {
            // Unwraps a Boxed value and accepts only Tag 0, the scalar case. A box with any other
            // tag stops the lift with NumericException, because the branches below only combine
            // single values.
            static T Scalar<T>(Boxed<T> boxed)
            {
                if (boxed.Tag != 0)
                {
                    throw new NumericException("Expected to see two scalar arguments.");
                }
                return ((Boxed<T>.ScalarCase)boxed).Item;
            }

            // These accessors capture right and cast it to one specific case. Each is called only
            // inside the branch whose right.Tag matches that case, so the cast and the scalar
            // check run only for the kind actually present.
            TRight RightConstant() =>
                Scalar(((Cell<TRight>.ConstantCase)right).Item);
            Parameter<TRight> RightParameter() =>
                Scalar(((Cell<TRight>.ParameterCase)right).Item);
            Simulation<TRight> RightSimulation() =>
                Scalar(((Cell<TRight>.SimulationCase)right).Item);
            Dynamics<TRight> RightDynamics() =>
                Scalar(((Cell<TRight>.DynamicsCase)right).Item);
            Block<TransactMap, TRight> RightBlock() =>
                Scalar(((Cell<TRight>.BlockCase)right).Item);
            FSharpFunc<TransactMap, Eventive<TRight>> RightEventive() =>
                Scalar(((Cell<TRight>.EventiveCase)right).Item);
            FSharpFunc<Tuple<TransactMap, TransactMap>, Eventive<TRight>> RightEventivePair() =>
                Scalar(((Cell<TRight>.EventivePairArgCase)right).Item);

            // These static helpers do the reverse: they box a result as a scalar and tag the Cell
            // with the kind the branch chose. Every returned cell therefore has the same scalar
            // shape the inputs were required to have.
            static Cell<TResult> ConstantResult(TResult value) =>
                Cell<TResult>.NewConstant(Boxed<TResult>.NewScalar(value));
            static Cell<TResult> ParameterResult(Parameter<TResult> value) =>
                Cell<TResult>.NewParameter(Boxed<Parameter<TResult>>.NewScalar(value));
            static Cell<TResult> SimulationResult(Simulation<TResult> value) =>
                Cell<TResult>.NewSimulation(Boxed<Simulation<TResult>>.NewScalar(value));
            static Cell<TResult> DynamicsResult(Dynamics<TResult> value) =>
                Cell<TResult>.NewDynamics(Boxed<Dynamics<TResult>>.NewScalar(value));
            static Cell<TResult> BlockResult(Block<TransactMap, TResult> value) =>
                Cell<TResult>.NewBlock(Boxed<Block<TransactMap, TResult>>.NewScalar(value));
            static Cell<TResult> EventiveResult(FSharpFunc<TransactMap, Eventive<TResult>> value) =>
                Cell<TResult>.NewEventive(Boxed<FSharpFunc<TransactMap, Eventive<TResult>>>.NewScalar(value));
            static Cell<TResult> EventivePairResult(FSharpFunc<Tuple<TransactMap, TransactMap>, Eventive<TResult>> value) =>
                Cell<TResult>.NewEventivePair(Boxed<FSharpFunc<Tuple<TransactMap, TransactMap>, Eventive<TResult>>>.NewScalar(value));

            // Tags used here are 1 parameter, 2 simulation, 3 dynamics, 4 block, 5 eventive and 6
            // eventive pair, and the default branch treats the left operand as a constant (tag 0).
            // The left operand is unpacked, and its scalar check run, before the right operand is
            // examined.
            switch (left.Tag)
            {
                case 1:
                {
                    Parameter<TLeft> parameter = Scalar(((Cell<TLeft>.ParameterCase)left).Item);
                    // With a parameter on the left, every right kind except constant is at least
                    // as wide. The result therefore takes the right operand's kind, while a
                    // constant right is lifted to a parameter.
                    switch (right.Tag)
                    {
                        case 1:
                            return ParameterResult(ParameterModule.Lift2<TLeft, TRight, TResult>(func, parameter, RightParameter()));
                        case 2:
                            // The left parameter is wrapped as a Simulation so both operands have
                            // the same type for SimulationModule.Lift2. Cases 3 and 4 wrap it the
                            // same way into Dynamics and Block.
                            return SimulationResult(SimulationModule.Lift2<TLeft, TRight, TResult>(func, new Simulation<TLeft>(new DynamicsParameterClosure<TLeft>(parameter)), RightSimulation()));
                        case 3:
                            return DynamicsResult(DynamicsModule.Lift2<TLeft, TRight, TResult>(func, new Dynamics<TLeft>(new ParameterPointFunc2<TLeft>(parameter)), RightDynamics()));
                        case 4:
                            return BlockResult(BlockModule.Lift2<TLeft, TRight, TResult, TransactMap>(func, new Block<TransactMap, TLeft>(new BlockParameterClosure<TLeft>(parameter)), RightBlock()));
                        case 5:
                            // No module Lift2 is used for an eventive right. A closure class takes
                            // func, the right eventive function and the left parameter directly,
                            // and the result is an Eventive cell.
                            return EventiveResult(new EventiveParameterBindClosure<TLeft, TRight, TResult>(func, RightEventive(), parameter));
                        case 6:
                            return EventivePairResult(new EventivePairParameterClosure<TLeft, TRight, TResult>(func, RightEventivePair(), parameter));
                        default:
                            // A constant right is wrapped into a Parameter so
                            // ParameterModule.Lift2 receives two parameters. For example, a left
                            // parameter p and a right constant 3 give a Parameter cell built from
                            // p and a parameter holding 3.
                            return ParameterResult(ParameterModule.Lift2<TLeft, TRight, TResult>(func, parameter, new Parameter<TRight>(new ConstantRunFunc2<TRight>(RightConstant()))));
                    }
                }
                case 2:
                {
                    Simulation<TLeft> simulation = Scalar(((Cell<TLeft>.SimulationCase)left).Item);
                    // A simulation on the left outranks parameter and constant right operands,
                    // which are wrapped into Simulation. Wider right kinds decide the result kind
                    // instead.
                    switch (right.Tag)
                    {
                        case 1:
                            return SimulationResult(SimulationModule.Lift2<TLeft, TRight, TResult>(func, simulation, new Simulation<TRight>(new ParameterRunFuncB<TRight>(RightParameter()))));
                        case 2:
                            return SimulationResult(SimulationModule.Lift2<TLeft, TRight, TResult>(func, simulation, RightSimulation()));
                        case 3:
                            return DynamicsResult(DynamicsModule.Lift2<TLeft, TRight, TResult>(func, new Dynamics<TLeft>(new PointSimulationClosure<TLeft>(simulation)), RightDynamics()));
                        case 4:
                            return BlockResult(BlockModule.Lift2<TLeft, TRight, TResult, TransactMap>(func, new Block<TransactMap, TLeft>(new BlockSimulationClosure<TLeft>(simulation)), RightBlock()));
                        case 5:
                            return EventiveResult(new EventiveSimulationBindClosure<TLeft, TRight, TResult>(func, RightEventive(), simulation));
                        case 6:
                            return EventivePairResult(new EventivePairSimulationClosure<TLeft, TRight, TResult>(func, RightEventivePair(), simulation));
                        default:
                            return SimulationResult(SimulationModule.Lift2<TLeft, TRight, TResult>(func, simulation, new Simulation<TRight>(new ConstantRunFuncB<TRight>(RightConstant()))));
                    }
                }
                case 3:
                {
                    Dynamics<TLeft> dynamics = Scalar(((Cell<TLeft>.DynamicsCase)left).Item);
                    // A dynamics on the left absorbs constant, parameter and simulation right
                    // operands into Dynamics. Only block, eventive and eventive pair on the right
                    // change the result kind.
                    switch (right.Tag)
                    {
                        case 1:
                            return DynamicsResult(DynamicsModule.Lift2<TLeft, TRight, TResult>(func, dynamics, new Dynamics<TRight>(new ParameterPointFuncD<TRight>(RightParameter()))));
                        case 2:
                            return DynamicsResult(DynamicsModule.Lift2<TLeft, TRight, TResult>(func, dynamics, new Dynamics<TRight>(new PointSimulationDynamicsClosure<TRight>(RightSimulation()))));
                        case 3:
                            return DynamicsResult(DynamicsModule.Lift2<TLeft, TRight, TResult>(func, dynamics, RightDynamics()));
                        case 4:
                            return BlockResult(BlockModule.Lift2<TLeft, TRight, TResult, TransactMap>(func, new Block<TransactMap, TLeft>(new BlockDynamicsClosure<TLeft>(dynamics)), RightBlock()));
                        case 5:
                            return EventiveResult(new EventiveDynamicsBindClosure<TLeft, TRight, TResult>(func, RightEventive(), dynamics));
                        case 6:
                            return EventivePairResult(new EventivePairDynamicsClosure<TLeft, TRight, TResult>(func, RightEventivePair(), dynamics));
                        default:
                            return DynamicsResult(DynamicsModule.Lift2<TLeft, TRight, TResult>(func, dynamics, new Dynamics<TRight>(new ConstantPointFuncB<TRight>(RightConstant()))));
                    }
                }
                case 4:
                {
                    Block<TransactMap, TLeft> block = Scalar(((Cell<TLeft>.BlockCase)left).Item);
                    // A block on the left keeps the result a Block for every right kind it can
                    // wrap. That includes eventive, which in the other branches leads to an
                    // Eventive result.
                    switch (right.Tag)
                    {
                        case 1:
                            return BlockResult(BlockModule.Lift2<TLeft, TRight, TResult, TransactMap>(func, block, new Block<TransactMap, TRight>(new BlockParameterClosureB<TRight>(RightParameter()))));
                        case 2:
                            return BlockResult(BlockModule.Lift2<TLeft, TRight, TResult, TransactMap>(func, block, new Block<TransactMap, TRight>(new BlockSimulationClosureB<TRight>(RightSimulation()))));
                        case 3:
                            return BlockResult(BlockModule.Lift2<TLeft, TRight, TResult, TransactMap>(func, block, new Block<TransactMap, TRight>(new BlockDynamicsClosureB<TRight>(RightDynamics()))));
                        case 4:
                            return BlockResult(BlockModule.Lift2<TLeft, TRight, TResult, TransactMap>(func, block, RightBlock()));
                        case 5:
                            return BlockResult(BlockModule.Lift2<TLeft, TRight, TResult, TransactMap>(func, block, new Block<TransactMap, TRight>(new BlockEventiveClosure<TRight>(RightEventive()))));
                        case 6:
                            // The right operand is still unpacked before throwing. A right cell
                            // whose box is not scalar therefore reports the scalar error rather
                            // than the pairing error, and the discarded value serves only that
                            // check.
                            _ = RightEventivePair();
                            throw new NumericException("Cannot lift2 to Block and Expression Pair");
                        default:
                            return BlockResult(BlockModule.Lift2<TLeft, TRight, TResult, TransactMap>(func, block, new Block<TransactMap, TRight>(new BlockScalarClosure<TRight>(RightConstant()))));
                    }
                }
                case 5:
                {
                    FSharpFunc<TransactMap, Eventive<TLeft>> eventive = Scalar(((Cell<TLeft>.EventiveCase)left).Item);
                    // An eventive on the left meets parameter, simulation and dynamics right
                    // operands in closure classes that keep the result Eventive. Only block and
                    // eventive pair on the right widen it.
                    switch (right.Tag)
                    {
                        case 1:
                            return EventiveResult(new EventiveParameterLeftClosure<TLeft, TRight, TResult>(func, RightParameter(), eventive));
                        case 2:
                            return EventiveResult(new EventiveSimulationLeftClosure<TLeft, TRight, TResult>(func, RightSimulation(), eventive));
                        case 3:
                            return EventiveResult(new DynamicsLift2<TLeft, TRight, TResult>(func, RightDynamics(), eventive));
                        case 4:
                            // Block outranks eventive, so the left eventive function is wrapped as
                            // a Block for BlockModule.Lift2. This mirrors case 5 of the block
                            // branch above.
                            return BlockResult(BlockModule.Lift2<TLeft, TRight, TResult, TransactMap>(func, new Block<TransactMap, TLeft>(new BlockLeftClosure<TLeft>(eventive)), RightBlock()));
                        case 5:
                            return EventiveResult(new EventiveBlockLeftClosure<TLeft, TRight, TResult>(func, RightEventive(), eventive));
                        case 6:
                            return EventivePairResult(new EventivePairLeftClosure<TLeft, TRight, TResult>(func, RightEventivePair(), eventive));
                        default:
                            return EventiveResult(new EventiveLeftBindClosure<TLeft, TRight, TResult>(func, RightConstant(), eventive));
                    }
                }
                case 6:
                {
                    FSharpFunc<Tuple<TransactMap, TransactMap>, Eventive<TLeft>> eventivePair = Scalar(((Cell<TLeft>.EventivePairArgCase)left).Item);
                    // An eventive pair on the left makes every result an EventivePair built by a
                    // closure class. The one exception is a block right, which cannot be paired.
                    switch (right.Tag)
                    {
                        case 1:
                            return EventivePairResult(new EventivePairParameterGuardClosure<TLeft, TRight, TResult>(func, RightParameter(), eventivePair));
                        case 2:
                            return EventivePairResult(new EventivePairSimulationGuardClosure<TLeft, TRight, TResult>(func, RightSimulation(), eventivePair));
                        case 3:
                            return EventivePairResult(new EventivePairDynamicsGuardClosure<TLeft, TRight, TResult>(func, RightDynamics(), eventivePair));
                        case 4:
                            // This mirrors the block-left case: the right operand's scalar check
                            // runs first, so its error takes precedence over the pairing error.
                            _ = RightBlock();
                            throw new NumericException("Cannot lift2 to Expression Pair and Block");
                        case 5:
                            return EventivePairResult(new EventivePairEventiveGuardClosure<TLeft, TRight, TResult>(func, RightEventive(), eventivePair));
                        case 6:
                            return EventivePairResult(new EventivePairFinalClosure<TLeft, TRight, TResult>(func, RightEventivePair(), eventivePair));
                        default:
                            return EventivePairResult(new EventivePairGuardClosure<TLeft, TRight, TResult>(func, RightConstant(), eventivePair));
                    }
                }
                // The default branch handles the constant left (tag 0). A constant takes on
                // whatever kind the right operand has and is wrapped into that kind's type.
                default:
                {
                    TLeft value = Scalar(((Cell<TLeft>.ConstantCase)left).Item);
                    switch (right.Tag)
                    {
                        case 1:
                            return ParameterResult(ParameterModule.Lift2<TLeft, TRight, TResult>(func, new Parameter<TLeft>(new RunConstantFunction<TLeft>(value)), RightParameter()));
                        case 2:
                            return SimulationResult(SimulationModule.Lift2<TLeft, TRight, TResult>(func, new Simulation<TLeft>(new RunSimulationClosure<TLeft>(value)), RightSimulation()));
                        case 3:
                            return DynamicsResult(DynamicsModule.Lift2<TLeft, TRight, TResult>(func, new Dynamics<TLeft>(new PointConstantFunction<TLeft>(value)), RightDynamics()));
                        case 4:
                            return BlockResult(BlockModule.Lift2<TLeft, TRight, TResult, TransactMap>(func, new Block<TransactMap, TLeft>(new BlockProcClosure<TLeft>(value)), RightBlock()));
                        case 5:
                            // For eventive and eventive pair right operands, the closure classes
                            // receive the constant value itself rather than a wrapped computation.
                            return EventiveResult(new EventiveBindClosure<TLeft, TRight, TResult>(func, RightEventive(), value));
                        case 6:
                            return EventivePairResult(new ConstantLift2Transact<TLeft, TRight, TResult>(func, RightEventivePair(), value));
                        default:
                            // Both operands are plain values, so func is applied directly through
                            // InvokeFast with both curried arguments, and the result is a Constant
                            // cell. For example, func = (+) with left 2 and right 3 gives
                            // Constant(Scalar 5).
                            return ConstantResult(FSharpFunc<TLeft, TRight>.InvokeFast<TResult>(func, value, RightConstant()));
                    }
                }
            }
        }
    }
}
