/*
 * Converts and combines tagged cell values whose Tag runs 0 to 6, with the cases cast here as
 * constant, parameter, simulation, dynamics, block, eventive and pair-argument eventive. Every
 * method switches on Cell.Tag and casts to the matching case class to reach its Item. It then
 * either returns the input untouched or rebuilds a cell through Cell.Create from a transformed
 * item. The transformation is handed to a nested ClosureFactory type that takes its captured
 * values (table, branches or condition) through its constructor. Lookup and selection unwrap their
 * items with ArrayOps.GetScalar, while the lift methods and CaseIndex hand whole items to ArrayOps
 * helpers, and no state is kept between calls.
 */
using System;
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;
using Simulation.Qualeto.Results;
namespace QualetoInterop;
public static partial class ClosureFactory
{
    /// <summary>
    /// Rewrites the function-valued kinds of a cell (dynamics, block, eventive and pair eventive)
    /// by mapping a singleton closure over the item with ArrayOps.MapArray. The constant, parameter
    /// and simulation kinds carry no function to rewrite and come back as the same instance, not a
    /// copy.
    /// </summary>
    public static Cell<T> LiftFunctions<T>(Cell<T> cell)
    {
        switch (cell.Tag)
        {
            // Tags 0 to 2 need no lifting, so the caller gets its own cell object back.
            case 0:
                {
                    return cell;
                }

            case 1:
                {
                    return cell;
                }

            case 2:
                {
                    return cell;
                }

            case 3:
                {
                    // Dynamics is the one case whose element type changes here.
                    // DynamicsToSimulation turns each Dynamics<T> into a Simulation<T>, so
                    // Cell.Create receives a simulation item and the result is no longer built
                    // from dynamics.
                    var dynamicsCase = (Cell<T>.DynamicsCase)cell;
                    var dynamics = dynamicsCase.Item;
                    return Cell<T>.Create(ArrayOps.MapArray<Simulation.Qualeto.Dynamics<T>, Simulation.Qualeto.Simulation<T>>(ClosureFactory.DynamicsToSimulation<T>.Instance, dynamics));
                }

            case 4:
                {
                    var blockCase = (Cell<T>.BlockCase)cell;
                    var block = blockCase.Item;
                    // BlockMapper maps each block to a block of the same transact and result
                    // types, so only the block values change and the cell keeps its shape.
                    return Cell<T>.Create(ArrayOps.MapArray<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, T>, Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, T>>(ClosureFactory.BlockMapper<T>.Instance, block));
                }

            case 5:
                {
                    var eventiveCase = (Cell<T>.EventiveCase)cell;
                    var eventive = eventiveCase.Item;
                    // Each transact-to-eventive function is replaced by one of the same signature
                    // produced by EventiveRunInStartTimeFunction, so the cell keeps the eventive
                    // kind.
                    return Cell<T>.Create(ArrayOps.MapArray<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<T>>, Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<T>>>(ClosureFactory.EventiveRunInStartTimeFunction<T>.Instance, eventive));
                }

            case 6:
                {
                    var pairCase = (Cell<T>.EventivePairArgCase)cell;
                    var pairEventive = pairCase.Item;
                    // The pair-argument functions take a tuple of two transacts, and
                    // PairEventMapper keeps that signature while rewriting each one.
                    return Cell<T>.Create(ArrayOps.MapArray<Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Eventive<T>>, Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Eventive<T>>>(ClosureFactory.PairEventMapper<T>.Instance, pairEventive));
                }

            // Tags outside 0 to 6 are passed through rather than rejected.
            default:
                {
                    return cell;
                }
        }
    }

    /// <summary>
    /// A narrower form of LiftFunctions that changes only the dynamics case and returns every other
    /// cell, including unknown tags, as the same instance.
    /// </summary>
    public static Cell<T> LiftDynamicsOnly<T>(Cell<T> cell)
    {
        switch (cell.Tag)
        {
            case 0:
                {
                    return cell;
                }

            case 1:
                {
                    return cell;
                }

            case 2:
                {
                    return cell;
                }

            case 3:
                {
                    var dynamicsCase = (Cell<T>.DynamicsCase)cell;
                    var dynamics = dynamicsCase.Item;
                    // DiscreteDynamicsFunction maps Dynamics<T> to Dynamics<T>, so unlike
                    // LiftFunctions the element type stays dynamics and the result keeps that
                    // kind.
                    return Cell<T>.Create(ArrayOps.MapArray<Simulation.Qualeto.Dynamics<T>, Simulation.Qualeto.Dynamics<T>>(ClosureFactory.DiscreteDynamicsFunction<T>.Instance, dynamics));
                }

            // Block and both eventive kinds are left alone here, although LiftFunctions rewrites
            // them.
            case 4:
                {
                    return cell;
                }

            case 5:
                {
                    return cell;
                }

            case 6:
                {
                    return cell;
                }

            default:
                {
                    return cell;
                }
        }
    }

    /// <summary>
    /// Builds a simulation that yields whenTrue's cell or whenFalse's cell according to a boolean
    /// cell. The shape of the result depends on the condition's kind: a constant picks a branch at
    /// once, a parameter or simulation condition wraps both branches in a deciding closure, and the
    /// time-varying kinds produce a simulation whose result is a new cell of the condition's kind.
    /// Every case reads the condition item with GetScalar, so the condition is used as a single
    /// value.
    /// </summary>
    public static Simulation.Qualeto.Simulation<Cell<T>> SelectSimulation<T>(Cell<bool> condition, Simulation.Qualeto.Simulation<Cell<T>> whenTrue, Simulation.Qualeto.Simulation<Cell<T>> whenFalse)
    {
        switch (condition.Tag)
        {
            // The default label shares this branch, so any tag other than 1 to 6 reaches the
            // ConstantCase cast; a cell whose runtime type is not ConstantCase would make that
            // cast throw InvalidCastException.
            case 0:
            default:
                {
                    var constantCase = (Cell<bool>.ConstantCase)condition;
                    var constant = constantCase.Item;
                    // The choice is made now and no new simulation is built. For example, a
                    // constant true returns the whenTrue object itself, so callers see
                    // reference-equal results for equal constants.
                    if (ArrayOps.GetScalar<bool>(constant)) { return whenTrue; }
                    return whenFalse;
                }

            case 1:
                {
                    var parameterCase = (Cell<bool>.ParameterCase)condition;
                    var boxedParameter = parameterCase.Item;
                    var parameter = ArrayOps.GetScalar<Simulation.Qualeto.Parameter<bool>>(boxedParameter);
                    // The parameter is not read here. It is captured with both branches in
                    // ParameterBranchSimulation, and that object becomes the body of the returned
                    // simulation.
                    return new Simulation.Qualeto.Simulation<Cell<T>>(new ClosureFactory.ParameterBranchSimulation<T>(whenTrue, whenFalse, parameter));
                }

            case 2:
                {
                    var simulationCase = (Cell<bool>.SimulationCase)condition;
                    var boxedSimulation = simulationCase.Item;
                    var simulation = ArrayOps.GetScalar<Simulation.Qualeto.Simulation<bool>>(boxedSimulation);
                    // The condition is itself a simulation, so it is captured unrun with both
                    // branches in ParameterSwitchSimulation rather than evaluated during this
                    // call.
                    return new Simulation.Qualeto.Simulation<Cell<T>>(new ClosureFactory.ParameterSwitchSimulation<T>(whenTrue, whenFalse, simulation));
                }

            case 3:
                {
                    var dynamicsCase = (Cell<bool>.DynamicsCase)condition;
                    var boxedDynamics = dynamicsCase.Item;
                    var dynamics = ArrayOps.GetScalar<Simulation.Qualeto.Dynamics<bool>>(boxedDynamics);
                    // A dynamics condition can change over model time, so the branch is not chosen
                    // once for the whole simulation. Instead a new Dynamics<T> is built from
                    // DynamicsConditionalValue, which holds both branch simulations and the
                    // condition.
                    var selected = new Simulation.Qualeto.Dynamics<T>(new ClosureFactory.DynamicsConditionalValue<T>(whenTrue, whenFalse, dynamics));
                    // The selecting dynamics is boxed as a scalar and turned into a cell, so the
                    // result cell carries dynamics just like the condition.
                    var outcome = Cell<T>.Create(Boxed<Simulation.Qualeto.Dynamics<T>>.Scalar(selected));
                    // ConstantSimulationResult wraps the prepared cell as the body of the returned
                    // simulation. Any per-time choice stays inside the dynamics built above.
                    return new Simulation.Qualeto.Simulation<Cell<T>>(new ClosureFactory.ConstantSimulationResult<T>(outcome));
                }

            case 4:
                {
                    var blockCase = (Cell<bool>.BlockCase)condition;
                    var boxedBlock = blockCase.Item;
                    var block = ArrayOps.GetScalar<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, bool>>(boxedBlock);
                    // Same pattern for a block condition: BlockFromParameter captures both
                    // branches and the boolean block, and it becomes the body of a new block over
                    // the same transact type that yields T.
                    var selected = new Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, T>(new ClosureFactory.BlockFromParameter<T>(whenTrue, whenFalse, block));
                    var outcome = Cell<T>.Create(Boxed<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, T>>.Scalar(selected));
                    // The block cell is returned inside a simulation built from RunConstant2, a
                    // different wrapper type from the dynamics case that also receives only the
                    // prepared cell.
                    return new Simulation.Qualeto.Simulation<Cell<T>>(new ClosureFactory.RunConstant2<T>(outcome));
                }

            case 5:
                {
                    var eventiveCase = (Cell<bool>.EventiveCase)condition;
                    var boxedEventive = eventiveCase.Item;
                    var eventive = ArrayOps.GetScalar<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<bool>>>(boxedEventive);
                    // TransactEventFromParameter is used directly as the transact-to-eventive
                    // function, since it is boxed below as that FSharpFunc type; it captures both
                    // branches and the boolean function.
                    var selected = new ClosureFactory.TransactEventFromParameter<T>(whenTrue, whenFalse, eventive);
                    var outcome = Cell<T>.Create(Boxed<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<T>>>.Scalar(selected));
                    // ConstantBox plays the role of the constant wrappers above for the eventive
                    // kind.
                    return new Simulation.Qualeto.Simulation<Cell<T>>(new ClosureFactory.ConstantBox<T>(outcome));
                }

            case 6:
                {
                    var pairCase = (Cell<bool>.EventivePairArgCase)condition;
                    var boxedPairEventive = pairCase.Item;
                    var pairEventive = ArrayOps.GetScalar<Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Eventive<bool>>>(boxedPairEventive);
                    // For pair-argument conditions the selecting function takes the same tuple of
                    // two transacts as the condition and returns Eventive<T>.
                    var selected = new ClosureFactory.PairEventFromParameter<T>(whenTrue, whenFalse, pairEventive);
                    var outcome = Cell<T>.Create(Boxed<Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Eventive<T>>>.Scalar(selected));
                    // ConstantBoxAlt is the wrapper used for the pair-argument kind.
                    return new Simulation.Qualeto.Simulation<Cell<T>>(new ClosureFactory.ConstantBoxAlt<T>(outcome));
                }
        }
    }

    /// <summary>
    /// Applies table.Lookup to a double cell while keeping the input's kind: a constant is looked
    /// up at once, and every other kind is mapped through a closure that holds the table, so the
    /// lookup happens whenever the mapped value is produced.
    /// </summary>
    public static Cell<double> LookupTableValue(Boxed<Simulation.Qualeto.Table> boxedTable, Cell<double> input)
    {
        // The table is unwrapped once and shared by whichever closure the matching case creates.
        var table = ArrayOps.GetScalar<Simulation.Qualeto.Table>(boxedTable);
        switch (input.Tag)
        {
            // Tags outside 1 to 6 also arrive here and are cast to ConstantCase.
            case 0:
            default:
                {
                    var constantCase = (Cell<double>.ConstantCase)input;
                    var boxedConstant = constantCase.Item;
                    var constant = ArrayOps.GetScalar<double>(boxedConstant);
                    // Only this case calls Lookup immediately. For instance, an input constant of
                    // 2.5 becomes a constant cell holding table.Lookup(2.5).
                    return Cell<double>.Create(Boxed<double>.Scalar(table.Lookup(constant)));
                }

            case 1:
                {
                    var parameterCase = (Cell<double>.ParameterCase)input;
                    var boxedParameter = parameterCase.Item;
                    var parameter = ArrayOps.GetScalar<Simulation.Qualeto.Parameter<double>>(boxedParameter);
                    // ParameterModule.Map keeps the result a parameter, and TableLookupFunc
                    // applies the table to the parameter's value.
                    return Cell<double>.Create(Boxed<Simulation.Qualeto.Parameter<double>>.Scalar(Simulation.Qualeto.ParameterModule.Map<double, double>(new ClosureFactory.TableLookupFunc(table), parameter)));
                }

            case 2:
                {
                    var simulationCase = (Cell<double>.SimulationCase)input;
                    var boxedSimulation = simulationCase.Item;
                    var simulation = ArrayOps.GetScalar<Simulation.Qualeto.Simulation<double>>(boxedSimulation);
                    // Mapping the simulation keeps its kind. TableLookupFuncB differs from the
                    // parameter closure only in the Map function it is passed to.
                    return Cell<double>.Create(Boxed<Simulation.Qualeto.Simulation<double>>.Scalar(Simulation.Qualeto.SimulationModule.Map<double, double>(new ClosureFactory.TableLookupFuncB(table), simulation)));
                }

            case 3:
                {
                    var dynamicsCase = (Cell<double>.DynamicsCase)input;
                    var boxedDynamics = dynamicsCase.Item;
                    var dynamics = ArrayOps.GetScalar<Simulation.Qualeto.Dynamics<double>>(boxedDynamics);
                    // The dynamics kind follows the same pattern with TableLookupFuncC and
                    // DynamicsModule.Map.
                    return Cell<double>.Create(Boxed<Simulation.Qualeto.Dynamics<double>>.Scalar(Simulation.Qualeto.DynamicsModule.Map<double, double>(new ClosureFactory.TableLookupFuncC(table), dynamics)));
                }

            case 4:
                {
                    var blockCase = (Cell<double>.BlockCase)input;
                    var boxedBlock = blockCase.Item;
                    var block = ArrayOps.GetScalar<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, double>>(boxedBlock);
                    // BlockModule.Map takes the transact type as a third type argument, so the
                    // mapped block keeps the same transact type and changes only its double
                    // output.
                    return Cell<double>.Create(Boxed<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, double>>.Scalar(Simulation.Qualeto.Blocks.BlockModule.Map<double, double, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>(new ClosureFactory.TableLookupFuncD(table), block)));
                }

            case 5:
                {
                    var eventiveCase = (Cell<double>.EventiveCase)input;
                    var boxedEventive = eventiveCase.Item;
                    var eventive = ArrayOps.GetScalar<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<double>>>(boxedEventive);
                    // No Map helper is called for the eventive kind. TableMapTransact itself is
                    // the new transact-to-eventive function, built from the table and the original
                    // function.
                    return Cell<double>.Create(Boxed<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<double>>>.Scalar(new ClosureFactory.TableMapTransact(table, eventive)));
                }

            case 6:
                {
                    var pairCase = (Cell<double>.EventivePairArgCase)input;
                    var boxedPairEventive = pairCase.Item;
                    var pairEventive = ArrayOps.GetScalar<Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Eventive<double>>>(boxedPairEventive);
                    // The pair-argument kind is handled the same way, with TableMapPair as the new
                    // tuple-taking function.
                    return Cell<double>.Create(Boxed<Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Eventive<double>>>.Scalar(new ClosureFactory.TableMapPair(table, pairEventive)));
                }
        }
    }

    /// <summary>
    /// Mirrors LookupTableValue case for case but calls table.LookupStepwise, and each kind gets
    /// its own stepwise closure type holding the table.
    /// </summary>
    public static Cell<double> LookupTableStepwise(Boxed<Simulation.Qualeto.Table> boxedTable, Cell<double> input)
    {
        var table = ArrayOps.GetScalar<Simulation.Qualeto.Table>(boxedTable);
        switch (input.Tag)
        {
            // As in LookupTableValue, tags outside 1 to 6 share the constant branch and its cast.
            case 0:
            default:
                {
                    var constantCase = (Cell<double>.ConstantCase)input;
                    var boxedConstant = constantCase.Item;
                    var constant = ArrayOps.GetScalar<double>(boxedConstant);
                    // A constant input is resolved now. For example, 2.5 becomes a constant cell
                    // holding table.LookupStepwise(2.5).
                    return Cell<double>.Create(Boxed<double>.Scalar(table.LookupStepwise(constant)));
                }

            case 1:
                {
                    var parameterCase = (Cell<double>.ParameterCase)input;
                    var boxedParameter = parameterCase.Item;
                    var parameter = ArrayOps.GetScalar<Simulation.Qualeto.Parameter<double>>(boxedParameter);
                    // The parameter, simulation, dynamics and block cases go through the same
                    // module Map functions as the plain lookup, using the Stepwise closure
                    // variants.
                    return Cell<double>.Create(Boxed<Simulation.Qualeto.Parameter<double>>.Scalar(Simulation.Qualeto.ParameterModule.Map<double, double>(new ClosureFactory.TableStepwiseFunc(table), parameter)));
                }

            case 2:
                {
                    var simulationCase = (Cell<double>.SimulationCase)input;
                    var boxedSimulation = simulationCase.Item;
                    var simulation = ArrayOps.GetScalar<Simulation.Qualeto.Simulation<double>>(boxedSimulation);
                    return Cell<double>.Create(Boxed<Simulation.Qualeto.Simulation<double>>.Scalar(Simulation.Qualeto.SimulationModule.Map<double, double>(new ClosureFactory.TableStepwiseFuncB(table), simulation)));
                }

            case 3:
                {
                    var dynamicsCase = (Cell<double>.DynamicsCase)input;
                    var boxedDynamics = dynamicsCase.Item;
                    var dynamics = ArrayOps.GetScalar<Simulation.Qualeto.Dynamics<double>>(boxedDynamics);
                    return Cell<double>.Create(Boxed<Simulation.Qualeto.Dynamics<double>>.Scalar(Simulation.Qualeto.DynamicsModule.Map<double, double>(new ClosureFactory.TableStepwiseFuncC(table), dynamics)));
                }

            case 4:
                {
                    var blockCase = (Cell<double>.BlockCase)input;
                    var boxedBlock = blockCase.Item;
                    var block = ArrayOps.GetScalar<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, double>>(boxedBlock);
                    return Cell<double>.Create(Boxed<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, double>>.Scalar(Simulation.Qualeto.Blocks.BlockModule.Map<double, double, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>(new ClosureFactory.TableStepwiseFuncD(table), block)));
                }

            case 5:
                {
                    var eventiveCase = (Cell<double>.EventiveCase)input;
                    var boxedEventive = eventiveCase.Item;
                    var eventive = ArrayOps.GetScalar<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<double>>>(boxedEventive);
                    // The eventive case builds the replacement function from
                    // TableStepwiseMapTransact.
                    return Cell<double>.Create(Boxed<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<double>>>.Scalar(new ClosureFactory.TableStepwiseMapTransact(table, eventive)));
                }

            case 6:
                {
                    var pairCase = (Cell<double>.EventivePairArgCase)input;
                    var boxedPairEventive = pairCase.Item;
                    var pairEventive = ArrayOps.GetScalar<Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Eventive<double>>>(boxedPairEventive);
                    // The pair-argument case builds its replacement from TableLookupMapper with
                    // the table and the original function.
                    return Cell<double>.Create(Boxed<Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Eventive<double>>>.Scalar(new ClosureFactory.TableLookupMapper(table, pairEventive)));
                }
        }
    }

    /// <summary>
    /// Produces an int cell from any cell by handing its item to ArrayOps.GetStartIndices with the
    /// item's element type. Whatever the input kind, the output comes from that call alone, and the
    /// cell's values are not inspected here.
    /// </summary>
    public static Cell<int> CaseIndex<T>(Cell<T> cell)
    {
        switch (cell.Tag)
        {
            // Unknown tags fall into the constant branch, as in the selection and lookup methods.
            case 0:
            default:
                {
                    var constantCase = (Cell<T>.ConstantCase)cell;
                    var constant = constantCase.Item;
                    // Every case differs only in the type argument given to GetStartIndices, which
                    // must match the item's element type for that case, for example Parameter<T>
                    // for a parameter cell.
                    return Cell<int>.Create(ArrayOps.GetStartIndices<T>(constant));
                }

            case 1:
                {
                    var parameterCase = (Cell<T>.ParameterCase)cell;
                    var parameter = parameterCase.Item;
                    return Cell<int>.Create(ArrayOps.GetStartIndices<Simulation.Qualeto.Parameter<T>>(parameter));
                }

            case 2:
                {
                    var simulationCase = (Cell<T>.SimulationCase)cell;
                    var simulation = simulationCase.Item;
                    return Cell<int>.Create(ArrayOps.GetStartIndices<Simulation.Qualeto.Simulation<T>>(simulation));
                }

            case 3:
                {
                    var dynamicsCase = (Cell<T>.DynamicsCase)cell;
                    var dynamics = dynamicsCase.Item;
                    return Cell<int>.Create(ArrayOps.GetStartIndices<Simulation.Qualeto.Dynamics<T>>(dynamics));
                }

            case 4:
                {
                    var blockCase = (Cell<T>.BlockCase)cell;
                    var block = blockCase.Item;
                    return Cell<int>.Create(ArrayOps.GetStartIndices<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, T>>(block));
                }

            case 5:
                {
                    var eventiveCase = (Cell<T>.EventiveCase)cell;
                    var eventive = eventiveCase.Item;
                    return Cell<int>.Create(ArrayOps.GetStartIndices<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<T>>>(eventive));
                }

            case 6:
                {
                    var pairCase = (Cell<T>.EventivePairArgCase)cell;
                    var pairEventive = pairCase.Item;
                    // The pair-argument case passes its full tuple-taking function type, so the
                    // helper receives the item exactly as it is stored.
                    return Cell<int>.Create(ArrayOps.GetStartIndices<Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Eventive<T>>>(pairEventive));
                }
        }
    }
}
