/*
 * Converts the seven-case Cell<T> union into the boxed form of one target case, and maps a
 * function over a cell of any case. Each To* method returns its own case's boxed Item unchanged.
 * It converts lower-ranked cases by passing their boxed contents through ArrayOps.MapArray with a
 * conversion function's static Instance. It throws NumericException for cases it cannot reach. The
 * ranking runs constant, parameter, simulation, dynamics, then block and expression, then
 * expression pair. Blocks accept expressions, but neither expression nor expression pair accepts
 * blocks. LiftBinary keeps data in its own case. The methods keep no state of their own, so call
 * order does not matter.
 */
using System;

using Microsoft.FSharp.Core;

using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;

using Microsoft.FSharp.Collections;

namespace QualetoInterop;

/// <summary>Provides some auxiliary types to work with polymorphic data.</summary>
public static partial class ClosureFactory
{
    /// <summary>Transforms the value to a constant value if possible.</summary>
    public static Boxed<T> ToConstant<T>(Cell<T> cell)
    {
        // Only a constant cell converts. Every other known case throws NumericException naming the
        // case it found, so a caller that may hold a parameter or richer value must catch it or
        // use a higher-ranked To* method.
        switch (cell.Tag)
        {
            // Tag 0 shares its branch with default, so a Tag outside 0 to 6 also reaches the
            // ConstantCase cast. That cast throws InvalidCastException unless the runtime type
            // really is ConstantCase, and every method below shares this behaviour.
            case 0: /* Val */
            default:
                {
                    // This cast matches the Tag checked above. Casting to any other case class
                    // here would throw InvalidCastException.
                    var constant = (Cell<T>.ConstantCase)cell;
                    // The stored boxed value is returned as is, with no mapping step. That is why
                    // this is the only conversion that uses no factory function.
                    return constant.Item;
                }
            case 1: /* Param */
                {
                    // For ToConstant, tags 1 to 6 fail only through these throws. Each message
                    // names the case that was found.
                    var error = new NumericException("Cannot convert Parameter to a constant.");
                    throw error;
                }
            case 2: /* Sim */
                {
                    var error = new NumericException("Cannot convert Simulation to a constant.");
                    throw error;
                }
            case 3: /* Dyn */
                {
                    var error = new NumericException("Cannot convert Dynamics to a constant.");
                    throw error;
                }
            case 4: /* Block */
                {
                    var error = new NumericException("Cannot convert Block to a constant.");
                    throw error;
                }
            case 5: /* Expr */
                {
                    var error = new NumericException("Cannot convert Expression to a constant.");
                    throw error;
                }
            case 6: /* Pair */
                {
                    var error = new NumericException("Cannot convert Expression Pair to a constant.");
                    throw error;
                }
        }
    }

    /// <summary>Transforms the value to an expression that represent a parameter.</summary>
    public static Boxed<Parameter<T>> ToParameter<T>(Cell<T> cell)
    {
        // Accepts constants and parameters only. Simulation, dynamics, block, expression and
        // expression pair cells all throw NumericException.
        switch (cell.Tag)
        {
            case 0: /* Val */
            default:
                {
                    var constant = (Cell<T>.ConstantCase)cell;
                    // Example: a constant cell whose box holds 3 returns the boxed result of
                    // ParameterFactory<T>.Instance applied to 3 through ArrayOps.MapArray. The
                    // factory comes from a static Instance, unlike the wrappers in LiftBinary,
                    // which capture the caller's mapping and are built per call.
                    return ArrayOps.MapArray<T, Parameter<T>>(
                        ParameterFactory<T>.Instance,
                        constant.Item);
                }
            case 1: /* Param */
                {
                    var parameter = (Cell<T>.ParameterCase)cell;
                    // A parameter cell already has the target type, so its boxed Item is returned
                    // without mapping.
                    return parameter.Item;
                }
            case 2: /* Sim */
                {
                    var error = new NumericException("Cannot convert Simulation to Parameter.");
                    throw error;
                }
            case 3: /* Dyn */
                {
                    var error = new NumericException("Cannot convert Dynamics to Parameter.");
                    throw error;
                }
            case 4: /* Block */
                {
                    var error = new NumericException("Cannot convert Block to Parameter.");
                    throw error;
                }
            case 5: /* Expr */
                {
                    var error = new NumericException("Cannot convert Expression to Parameter.");
                    throw error;
                }
            case 6: /* Pair */
                {
                    var error = new NumericException("Cannot convert Expression Pair to Parameter.");
                    throw error;
                }
        }
    }

    /// <summary>Transforms the value to an expression that represent a simulation.</summary>
    public static Boxed<Simulation<T>> ToSimulation<T>(Cell<T> cell)
    {
        // Accepts tags 0 to 2. Dynamics, blocks, expressions and expression pairs throw.
        switch (cell.Tag)
        {
            case 0: /* Val */
            default:
                {
                    var constant = (Cell<T>.ConstantCase)cell;
                    // Constants go straight to simulations through SimulationFactory. They are not
                    // passed through ToParameter first.
                    return ArrayOps.MapArray<T, Simulation<T>>(
                        SimulationFactory<T>.Instance,
                        constant.Item);
                }
            case 1: /* Param */
                {
                    var parameter = (Cell<T>.ParameterCase)cell;
                    // Parameters use their own conversion function, ParameterToSimulation, so the
                    // boxed parameters map to simulations in one MapArray pass.
                    return ArrayOps.MapArray<Parameter<T>, Simulation<T>>(
                        ParameterToSimulation<T>.Instance,
                        parameter.Item);
                }
            case 2: /* Sim */
                {
                    var simulation = (Cell<T>.SimulationCase)cell;
                    // A simulation cell is returned unchanged.
                    return simulation.Item;
                }
            case 3: /* Dyn */
                {
                    var error = new NumericException("Cannot convert Dynamics to Simulation.");
                    throw error;
                }
            case 4: /* Block */
                {
                    var error = new NumericException("Cannot convert Block to Simulation.");
                    throw error;
                }
            case 5: /* Expr */
                {
                    var error = new NumericException("Cannot convert Expression to Simulation.");
                    throw error;
                }
            case 6: /* Pair */
                {
                    var error = new NumericException("Cannot convert Expression Pair to Simulation.");
                    throw error;
                }
        }
    }

    /// <summary>Transforms the value to an expression that represent a dynamics.</summary>
    public static Boxed<Dynamics<T>> ToDynamics<T>(Cell<T> cell)
    {
        // Accepts tags 0 to 3. Each lower case has its own conversion function here, so the method
        // never chains through ToSimulation or ToParameter.
        switch (cell.Tag)
        {
            case 0: /* Val */
            default:
                {
                    var constant = (Cell<T>.ConstantCase)cell;
                    // Constant contents are mapped by DynamicsFactory<T>.Instance into
                    // Boxed<Dynamics<T>>.
                    return ArrayOps.MapArray<T, Dynamics<T>>(
                       DynamicsFactory<T>.Instance,
                       constant.Item
                   );
                }
            case 1: /* Param */
                {
                    var parameter = (Cell<T>.ParameterCase)cell;
                    // Parameter contents are mapped by DynamicsFromParameterFunc<T>.Instance.
                    return ArrayOps.MapArray<Parameter<T>, Dynamics<T>>(
                        DynamicsFromParameterFunc<T>.Instance,
                        parameter.Item
                    );
                }
            case 2: /* Sim */
                {
                    var simulation = (Cell<T>.SimulationCase)cell;
                    // Simulation contents are mapped by DynamicsFromSimulationFunc<T>.Instance.
                    return ArrayOps.MapArray<Simulation<T>, Dynamics<T>>(
                        DynamicsFromSimulationFunc<T>.Instance,
                        simulation.Item
                    );
                }
            case 3: /* Dyn */
                {
                    var dynamics = (Cell<T>.DynamicsCase)cell;
                    // A dynamics cell is returned unchanged.
                    return dynamics.Item;
                }
            case 4: /* Block */
                {
                    var error = new NumericException("Cannot convert Block to Dynamics.");
                    throw error;
                }
            case 5: /* Expr */
                {
                    var error = new NumericException("Cannot convert Expression to Dynamics.");
                    throw error;
                }
            case 6: /* Pair */
                {
                    var error = new NumericException("Cannot convert Expression Pair to Dynamics.");
                    throw error;
                }
        }
    }


    /// <summary>Transforms the value to an expression that represent a block.</summary>
    public static Boxed<Block<Transact<FSharpMap<string, object>>, T>> ToBlock<T>(Cell<T> cell)
    {
        // Accepts the widest range of any To* method: every known tag except 6. The block's first
        // type argument, Transact<FSharpMap<string, object>>, is the same input type that
        // expression functions take.
        switch (cell.Tag)
        {
            case 0: /* Val */
            default:
                {
                    var constant = (Cell<T>.ConstantCase)cell;
                    // Constant contents become blocks through BlockFactory<T>.Instance.
                    return ArrayOps.MapArray<T, Block<Transact<FSharpMap<string, object>>, T>>(
                       BlockFactory<T>.Instance,
                       constant.Item);
                }
            case 1: /* Param */
                {
                    var parameter = (Cell<T>.ParameterCase)cell;
                    // Parameter contents become blocks through BlockFromParameterFunc<T>.Instance.
                    return ArrayOps.MapArray<Parameter<T>, Block<Transact<FSharpMap<string, object>>, T>>(
                        BlockFromParameterFunc<T>.Instance,
                        parameter.Item);
                }
            case 2: /* Sim */
                {
                    var simulation = (Cell<T>.SimulationCase)cell;
                    // Simulation contents become blocks through BlockFromSimulation<T>.Instance.
                    return ArrayOps.MapArray<Simulation<T>, Block<Transact<FSharpMap<string, object>>, T>>(
                        BlockFromSimulation<T>.Instance,
                        simulation.Item);
                }
            case 3: /* Dyn */
                {
                    var dynamics = (Cell<T>.DynamicsCase)cell;
                    // Dynamics contents become blocks through BlockFromDynamicsFunc<T>.Instance.
                    return ArrayOps.MapArray<Dynamics<T>, Block<Transact<FSharpMap<string, object>>, T>>(
                        BlockFromDynamicsFunc<T>.Instance,
                        dynamics.Item);
                }
            case 4: /* Block */
                {
                    var block = (Cell<T>.BlockCase)cell;
                    // A block cell is returned unchanged.
                    return block.Item;
                }
            case 5: /* Expr */
                {
                    // Tag 5 casts to EventiveCase. Its Item holds functions from
                    // Transact<FSharpMap<string, object>> to Eventive<T>.
                    var expression = (Cell<T>.EventiveCase)cell;
                    // EventiveBlockFactory wraps each such function as a block with the same
                    // Transact input type and the same T output.
                    return ArrayOps.MapArray<FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T>>, Block<Transact<FSharpMap<string, object>>, T>>(
                        EventiveBlockFactory<T>.Instance,
                        expression.Item);
                }
            case 6: /* Pair */
                {
                    // An expression pair takes a tuple of two transacts, so it has no conversion
                    // to a single-input block.
                    var error = new NumericException("Cannot convert Expression Pair to Block.");
                    throw error;
                }
        }
    }

    /// <summary>Transforms the value to an expression that represent an expression.</summary>
    public static Boxed<FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T>>> ToExpression<T>(Cell<T> cell)
    {
        // Accepts tags 0 to 3 and 5. A block throws here even though ToBlock accepts expressions,
        // so conversion between blocks and expressions works in one direction only.
        switch (cell.Tag)
        {
            case 0: /* Val */
            default:
                {
                    var constant = (Cell<T>.ConstantCase)cell;
                    // Constant contents become single-input expression functions through
                    // ExpressionFromValueFunc<T>.Instance.
                    return ArrayOps.MapArray<T, FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T>>>(
                       ExpressionFromValueFunc<T>.Instance,
                       constant.Item);
                }
            case 1: /* Param */
                {
                    var parameter = (Cell<T>.ParameterCase)cell;
                    // Parameter contents are mapped by ExpressionFromParameterFunc<T>.Instance.
                    return ArrayOps.MapArray<Parameter<T>, FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T>>>(
                        ExpressionFromParameterFunc<T>.Instance,
                        parameter.Item);
                }
            case 2: /* Sim */
                {
                    var simulation = (Cell<T>.SimulationCase)cell;
                    // Simulation contents are mapped by ExpressionFromSimulationFunc<T>.Instance.
                    return ArrayOps.MapArray<Simulation<T>, FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T>>>(
                        ExpressionFromSimulationFunc<T>.Instance,
                        simulation.Item);
                }
            case 3: /* Dyn */
                {
                    var dynamics = (Cell<T>.DynamicsCase)cell;
                    // Dynamics contents are mapped by DynamicsEventiveFactory<T>.Instance into
                    // functions from Transact<FSharpMap<string, object>> to Eventive<T>.
                    return ArrayOps.MapArray<Dynamics<T>, FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T>>>(
                        DynamicsEventiveFactory<T>.Instance,
                        dynamics.Item);
                }
            case 4: /* Block */
                {
                    var error = new NumericException("Cannot convert Block to Expression.");
                    throw error;
                }
            case 5: /* Expr */
                {
                    var expression = (Cell<T>.EventiveCase)cell;
                    // An expression cell is returned unchanged.
                    return expression.Item;
                }
            case 6: /* Pair */
                {
                    var error = new NumericException("Cannot convert Expression Pair to Expression.");
                    throw error;
                }
        }
    }

    /// <summary>Transforms the value to an expression that represent an expression pair.</summary>
    public static Boxed<FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<T>>> ToExpressionPair<T>(Cell<T> cell)
    {
        // The target functions take a Tuple of two Transact<FSharpMap<string, object>> values.
        // Every known case except block converts, including single-input expressions.
        switch (cell.Tag)
        {
            case 0: /* Val */
            default:
                {
                    var constant = (Cell<T>.ConstantCase)cell;
                    // Constant contents are mapped by ExpressionPairFromValueFunc<T>.Instance.
                    return ArrayOps.MapArray<T, FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<T>>>(
                        ExpressionPairFromValueFunc<T>.Instance,
                        constant.Item);
                }
            case 1: /* Param */
                {
                    var parameter = (Cell<T>.ParameterCase)cell;
                    // Parameter contents are mapped by
                    // ExpressionPairFromParameterFunc<T>.Instance.
                    return ArrayOps.MapArray<Parameter<T>, FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<T>>>(
                        ExpressionPairFromParameterFunc<T>.Instance,
                        parameter.Item);
                }
            case 2: /* Sim */
                {
                    var simulation = (Cell<T>.SimulationCase)cell;
                    // Simulation contents are mapped by
                    // ExpressionPairFromSimulationFunc<T>.Instance.
                    return ArrayOps.MapArray<Simulation<T>, FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<T>>>(
                        ExpressionPairFromSimulationFunc<T>.Instance,
                        simulation.Item);
                }
            case 3: /* Dyn */
                {
                    var dynamics = (Cell<T>.DynamicsCase)cell;
                    // Dynamics contents use DynamicsTransferEventiveFactory, not the single-input
                    // DynamicsEventiveFactory used in ToExpression.
                    return ArrayOps.MapArray<Dynamics<T>, FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<T>>>(
                        DynamicsTransferEventiveFactory<T>.Instance,
                        dynamics.Item);
                }
            case 4: /* Block */
                {
                    var error = new NumericException("Cannot convert Block to Expression Pair.");
                    throw error;
                }
            case 5: /* Expr */
                {
                    var expression = (Cell<T>.EventiveCase)cell;
                    // ExpressionPairFromExpressionFunc turns each single-input expression into a
                    // function taking the two-transact tuple, with the same Eventive<T> result.
                    return ArrayOps.MapArray<FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T>>, FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<T>>>(
                        ExpressionPairFromExpressionFunc<T>.Instance,
                        expression.Item);
                }
            case 6: /* Pair */
                {
                    var pair = (Cell<T>.EventivePairArgCase)cell;
                    // EventivePairArgCase already holds tuple-input functions, so its boxed Item
                    // is returned unchanged.
                    return pair.Item;
                }
        }
    }

    /// <summary>Creates a constant value.</summary>
    public static Cell<T> Lift<T>(T value)
    {
        // Boxes one value and wraps it with Cell<T>.Create. The argument is a Boxed<T>, the same
        // type that ConstantCase.Item has in ToConstant.
        return Cell<T>.Create(Boxed<T>.Create(value));
    }

    /// <summary>Transforms the value to a polymorphic data.</summary>
    [CompilationArgumentCounts([1, 1])]
    public static Cell<TResult> LiftBinary<T, TResult>(FSharpFunc<T, TResult> mapping, Cell<T> cell)
    {
        // Never converts between cases: each branch maps within the cell's own case, so no known
        // tag throws NumericException here. The CompilationArgumentCounts attribute makes F#
        // callers see this method as curried, taking mapping and then cell, so it can be partially
        // applied to mapping.
        switch (cell.Tag)
        {
            case 0: /* Val */
            default:
                {
                    var constantCase = (Cell<T>.ConstantCase)cell;
                    var constant = constantCase.Item;
                    // Constants take mapping directly. For example, a constant cell whose box
                    // holds 2 with mapping x to x times 2 passes through MapArray to a box holding
                    // 4, which Cell<TResult>.Create then wraps.
                    return Cell<TResult>.Create(ArrayOps.MapArray<T, TResult>(mapping, constant));
                }
            case 1: /* Param */
                {
                    var parameterCase = (Cell<T>.ParameterCase)cell;
                    var parameter = parameterCase.Item;
                    // Every non-constant case builds a new wrapper per call because the wrapper
                    // captures mapping. Here ParameterMapFunc lifts T to TResult into Parameter<T>
                    // to Parameter<TResult>.
                    return Cell<TResult>.Create(
                        ArrayOps.MapArray<Parameter<T>, Parameter<TResult>>(
                            new ParameterMapFunc<T, TResult>(mapping),
                            parameter
                        )
                    );
                }
            case 2: /* Sim */
                {
                    var simulationCase = (Cell<T>.SimulationCase)cell;
                    var simulation = simulationCase.Item;
                    // SimulationMapFunc lifts mapping to Simulation<T> to Simulation<TResult> for
                    // each boxed simulation.
                    return Cell<TResult>.Create(
                        ArrayOps.MapArray<Simulation<T>, Simulation<TResult>>(
                            new SimulationMapFunc<T, TResult>(mapping),
                            simulation
                        )
                    );
                }
            case 3: /* Dyn */
                {
                    var dynamicsCase = (Cell<T>.DynamicsCase)cell;
                    var dynamics = dynamicsCase.Item;
                    // DynamicsMapFunc lifts mapping to Dynamics<T> to Dynamics<TResult>.
                    return Cell<TResult>.Create(
                        ArrayOps.MapArray<Dynamics<T>, Dynamics<TResult>>(
                            new DynamicsMapFunc<T, TResult>(mapping),
                            dynamics
                        )
                    );
                }
            case 4: /* Block */
                {
                    var blockCase = (Cell<T>.BlockCase)cell;
                    var block = blockCase.Item;
                    // Only the block's second type argument changes from T to TResult. The
                    // Transact<FSharpMap<string, object>> input stays the same, so the result
                    // still fits ToBlock's block type for TResult.
                    return Cell<TResult>.Create(
                        ArrayOps.MapArray<Block<Transact<FSharpMap<string, object>>, T>, Block<Transact<FSharpMap<string, object>>, TResult>>(
                            new BlockComposer2<T, TResult>(mapping),
                            block
                        )
                    );
                }
            case 5: /* Expr */
                {
                    var expressionCase = (Cell<T>.EventiveCase)cell;
                    var expression = expressionCase.Item;
                    // EventiveMapper keeps each function's Transact input and changes only its
                    // Eventive result from T to TResult.
                    return Cell<TResult>.Create(
                        ArrayOps.MapArray<FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<T>>, FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<TResult>>>(
                            new EventiveMapper<T, TResult>(mapping),
                            expression
                        )
                    );
                }
            case 6: /* Pair */
                {
                    var pairCase = (Cell<T>.EventivePairArgCase)cell;
                    var pair = pairCase.Item;
                    // ExpressionPairMapFunc keeps the two-transact tuple input and maps the
                    // Eventive<T> result to Eventive<TResult>.
                    return Cell<TResult>.Create(
                        ArrayOps.MapArray<FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<T>>, FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<TResult>>>(
                            new ExpressionPairMapFunc<T, TResult>(mapping),
                            pair
                        )
                    );
                }
        }
    }
}
