/*
 * Applies a lifted function to a lifted argument, where each is a Cell whose Tag selects one of
 * seven shapes: constant, parameter, simulation, dynamics, block, eventive or eventive pair. Apply
 * first switches on the function's Tag and unwraps its Boxed scalar payload. It then switches on
 * the argument's Tag and builds a mapper object around that payload for this pair of shapes. The
 * argument's payload goes through ArrayOps.MapArray with that mapper, and Cell<TResult>.Create
 * wraps the outcome. Some pairs first convert the argument with a static Instance converter before
 * applying, and the two block and eventive-pair pairings throw NumericException instead.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;

namespace QualetoInterop {
  public static partial class ClosureFactory {
    /// <summary>
    /// Every path ends either in Cell&lt;TResult&gt;.Create over a MapArray result or in a thrown
    /// NumericException. A null function fails at its Tag read with NullReferenceException. A null
    /// argument fails the same way once its own switch is reached.
    /// </summary>
    public static Cell<TResult> Apply<T, TResult>(Cell<FSharpFunc<T, TResult>> function, Cell<T> argument) {
      // The casts below pair Tags 0 through 6 with ConstantCase, ParameterCase, SimulationCase,
      // DynamicsCase, BlockCase, EventiveCase and EventivePairArgCase. A Tag outside that range
      // falls to the default throw at the end. If a Tag ever disagrees with its runtime case type,
      // the cast raises InvalidCastException rather than NumericException.
      switch (function.Tag) {
        case 0:
          {
            // In this branch the wrapped value is a plain FSharpFunc. A constant argument hands it
            // straight to MapArray, while every other argument shape wraps it in a mapper or
            // composer class named for that shape.
            var constantFunction = (Cell<FSharpFunc<T, TResult>>.ConstantCase)function;
            // Only a Boxed with Tag 0 gets past this guard. The cast on the next line treats that
            // tag as ScalarCase, so any other boxed form is rejected here with the generic message
            // instead of failing inside the cast. The same guard opens every function branch
            // below.
            if (constantFunction.Item.Tag != 0)
              throw new NumericException("Expected to see an applicative function.");
            var func = ((Boxed<FSharpFunc<T, TResult>>.ScalarCase)constantFunction.Item).Item;
            // No argument is converted first in this branch: each argument shape has its own
            // mapper that carries func into that shape.
            switch (argument.Tag) {
              case 0:
                {
                  var values = ((Cell<T>.ConstantCase)argument).Item;
                  // Here func itself is passed as the mapper, with no wrapper object around it.
                  return Cell<TResult>.Create(ArrayOps.MapArray(func, values));
                }
              case 1:
                {
                  var parameters = ((Cell<T>.ParameterCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new ParameterFunctorMapper<T, TResult>(func), parameters));
                }
              case 2:
                {
                  var simulations = ((Cell<T>.SimulationCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new SimulationFunctorMapper<T, TResult>(func), simulations));
                }
              case 3:
                {
                  var dynamics = ((Cell<T>.DynamicsCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new DynamicsFunctorMapper<T, TResult>(func), dynamics));
                }
              case 4:
                {
                  var blocks = ((Cell<T>.BlockCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new BlockFunctorComposer<T, TResult>(func), blocks));
                }
              case 5:
                {
                  var eventives = ((Cell<T>.EventiveCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new EventiveFunctorMapper<T, TResult>(func), eventives));
                }
              case 6:
                {
                  var eventivePairs = ((Cell<T>.EventivePairArgCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new TupleEventiveFunctorMapper<T, TResult>(func), eventivePairs));
                }
              // Reached when the argument's Tag is outside 0 through 6. The message is the same
              // one used for a bad function shape, so it does not say which side was wrong.
              default:
                throw new NumericException("Expected to see an applicative function.");
            }
          }
        case 1:
          {
            // In the parameter-function branch the payload is a Parameter that produces an
            // FSharpFunc, and every mapper below is built from that Parameter.
            var parameterFunction = (Cell<FSharpFunc<T, TResult>>.ParameterCase)function;
            if (parameterFunction.Item.Tag != 0)
              throw new NumericException("Expected to see an applicative function.");
            var parameter = ((Boxed<Parameter<FSharpFunc<T, TResult>>>.ScalarCase)parameterFunction.Item).Item;
            switch (argument.Tag) {
              case 0:
                {
                  var values = ((Cell<T>.ConstantCase)argument).Item;
                  // Order matters here, because the inner MapArray runs first as an argument of
                  // the outer call. Trace: a Tag 0 argument under a Tag 1 function goes values →
                  // ParameterFromValue<T>.Instance → ParameterApply(parameter) →
                  // Cell<TResult>.Create.
                  return Cell<TResult>.Create(ArrayOps.MapArray(new ParameterApply<T, TResult>(parameter), ArrayOps.MapArray(ParameterFromValue<T>.Instance, values)));
                }
              case 1:
                {
                  var parameters = ((Cell<T>.ParameterCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new ParameterApplier<T, TResult>(parameter), parameters));
                }
              case 2:
                {
                  var simulations = ((Cell<T>.SimulationCase)argument).Item;
                  // For simulation arguments the Parameter is not handed to the mapper itself. It
                  // is first wrapped in a Simulation through RunParameterFunction, and that one
                  // funcSimulation is held by the single SimulationApplier passed to MapArray.
                  var funcSimulation = new Simulation<FSharpFunc<T, TResult>>(new RunParameterFunction<T, TResult>(parameter));
                  return Cell<TResult>.Create(ArrayOps.MapArray(new SimulationApplier<T, TResult>(funcSimulation), simulations));
                }
              case 3:
                {
                  var dynamics = ((Cell<T>.DynamicsCase)argument).Item;
                  // Dynamics arguments follow the same pattern. The Parameter becomes a Dynamics
                  // through DynamicsPointApply once, and DynamicsFunctionApplier holds that value,
                  // not the raw Parameter.
                  var funcDynamics = new Dynamics<FSharpFunc<T, TResult>>(new DynamicsPointApply<T, TResult>(parameter));
                  return Cell<TResult>.Create(ArrayOps.MapArray(new DynamicsFunctionApplier<T, TResult>(funcDynamics), dynamics));
                }
              case 4:
                {
                  var blocks = ((Cell<T>.BlockCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new BlockLiftApply<T, TResult>(parameter), blocks));
                }
              case 5:
                {
                  var eventives = ((Cell<T>.EventiveCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new EventiveParameterApply<T, TResult>(parameter), eventives));
                }
              case 6:
                {
                  var eventivePairs = ((Cell<T>.EventivePairArgCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new EventiveTuplePairApplicative<T, TResult>(parameter), eventivePairs));
                }
              default:
                throw new NumericException("Expected to see an applicative function.");
            }
          }
        case 2:
          {
            // In this branch the payload is a Simulation yielding an FSharpFunc. Constant and
            // parameter arguments are converted before applying; the other shapes go straight to a
            // mapper.
            var simulationFunction = (Cell<FSharpFunc<T, TResult>>.SimulationCase)function;
            if (simulationFunction.Item.Tag != 0)
              throw new NumericException("Expected to see an applicative function.");
            var simulation = ((Boxed<Simulation<FSharpFunc<T, TResult>>>.ScalarCase)simulationFunction.Item).Item;
            switch (argument.Tag) {
              case 0:
                {
                  var values = ((Cell<T>.ConstantCase)argument).Item;
                  // Constant values are first turned into simulations by
                  // PureSimulation<T>.Instance. SimulationApplicative then receives that converted
                  // array, not the raw values.
                  return Cell<TResult>.Create(ArrayOps.MapArray(new SimulationApplicative<T, TResult>(simulation), ArrayOps.MapArray(PureSimulation<T>.Instance, values)));
                }
              case 1:
                {
                  var parameters = ((Cell<T>.ParameterCase)argument).Item;
                  // Parameters are lifted by ParameterSimulationLift<T>.Instance first, so
                  // SimulationMapper gets the lifted array rather than the parameters themselves.
                  return Cell<TResult>.Create(ArrayOps.MapArray(new SimulationMapper<T, TResult>(simulation), ArrayOps.MapArray(ParameterSimulationLift<T>.Instance, parameters)));
                }
              case 2:
                {
                  var simulations = ((Cell<T>.SimulationCase)argument).Item;
                  // Both sides are simulations, so nothing is lifted and the payload reaches
                  // SimulationApplyStep unchanged.
                  return Cell<TResult>.Create(ArrayOps.MapArray(new SimulationApplyStep<T, TResult>(simulation), simulations));
                }
              case 3:
                {
                  var dynamics = ((Cell<T>.DynamicsCase)argument).Item;
                  // The Simulation function is wrapped in a Dynamics through
                  // DynamicsPointSimulation before any argument is touched. That way
                  // DynamicsApplier combines the dynamics argument with a function of the same
                  // shape.
                  var funcDynamics = new Dynamics<FSharpFunc<T, TResult>>(new DynamicsPointSimulation<T, TResult>(simulation));
                  return Cell<TResult>.Create(ArrayOps.MapArray(new DynamicsApplier<T, TResult>(funcDynamics), dynamics));
                }
              case 4:
                {
                  var blocks = ((Cell<T>.BlockCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new SimulationBlockMapper<T, TResult>(simulation), blocks));
                }
              case 5:
                {
                  var eventives = ((Cell<T>.EventiveCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new EventiveApplicator<T, TResult>(simulation), eventives));
                }
              case 6:
                {
                  var eventivePairs = ((Cell<T>.EventivePairArgCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new EventiveTupleApplicator<T, TResult>(simulation), eventivePairs));
                }
              default:
                throw new NumericException("Expected to see an applicative function.");
            }
          }
        case 3:
          {
            // In the dynamics-function branch, constant, parameter and simulation arguments are
            // converted first. Dynamics, block, eventive and eventive-pair arguments go straight
            // to their mapper.
            var dynamicsFunction = (Cell<FSharpFunc<T, TResult>>.DynamicsCase)function;
            if (dynamicsFunction.Item.Tag != 0)
              throw new NumericException("Expected to see an applicative function.");
            var dynamicsFunc = ((Boxed<Dynamics<FSharpFunc<T, TResult>>>.ScalarCase)dynamicsFunction.Item).Item;
            switch (argument.Tag) {
              case 0:
                {
                  var values = ((Cell<T>.ConstantCase)argument).Item;
                  // Constant values pass through DynamicsFromValue<T>.Instance before
                  // DynamicsApplicator sees them.
                  return Cell<TResult>.Create(ArrayOps.MapArray(new DynamicsApplicator<T, TResult>(dynamicsFunc), ArrayOps.MapArray(DynamicsFromValue<T>.Instance, values)));
                }
              case 1:
                {
                  var parameters = ((Cell<T>.ParameterCase)argument).Item;
                  // Parameters are converted by ParameterToDynamics<T>.Instance, and
                  // DynamicsMapper receives only that converted array.
                  return Cell<TResult>.Create(ArrayOps.MapArray(new DynamicsMapper<T, TResult>(dynamicsFunc), ArrayOps.MapArray(ParameterToDynamics<T>.Instance, parameters)));
                }
              case 2:
                {
                  var simulations = ((Cell<T>.SimulationCase)argument).Item;
                  // Simulations are converted by PureDynamicsSimulation<T>.Instance, and
                  // DynamicsSimulationLift then applies dynamicsFunc to the converted array.
                  return Cell<TResult>.Create(ArrayOps.MapArray(new DynamicsSimulationLift<T, TResult>(dynamicsFunc), ArrayOps.MapArray(PureDynamicsSimulation<T>.Instance, simulations)));
                }
              case 3:
                {
                  var dynamics = ((Cell<T>.DynamicsCase)argument).Item;
                  // Both sides are dynamics, so DynamicsCombinator receives the payload without a
                  // conversion step.
                  return Cell<TResult>.Create(ArrayOps.MapArray(new DynamicsCombinator<T, TResult>(dynamicsFunc), dynamics));
                }
              case 4:
                {
                  var blocks = ((Cell<T>.BlockCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new BlockComposer<T, TResult>(dynamicsFunc), blocks));
                }
              case 5:
                {
                  var eventives = ((Cell<T>.EventiveCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new DynamicsEventiveApply2<T, TResult>(dynamicsFunc), eventives));
                }
              case 6:
                {
                  var eventivePairs = ((Cell<T>.EventivePairArgCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new DynamicsTupleApplicator<T, TResult>(dynamicsFunc), eventivePairs));
                }
              default:
                throw new NumericException("Expected to see an applicative function.");
            }
          }
        case 4:
          {
            // In the block-function branch, the block takes a Transact over an FSharpMap<string,
            // object> and yields an FSharpFunc.
            var blockFunction = (Cell<FSharpFunc<T, TResult>>.BlockCase)function;
            if (blockFunction.Item.Tag != 0)
              throw new NumericException("Expected to see an applicative function.");
            var block = ((Boxed<Block<Transact<FSharpMap<string, object>>, FSharpFunc<T, TResult>>>.ScalarCase)blockFunction.Item).Item;
            switch (argument.Tag) {
              case 0:
                {
                  var values = ((Cell<T>.ConstantCase)argument).Item;
                  // No argument shape is converted first in this branch. Each mapper receives the
                  // raw payload together with the block.
                  return Cell<TResult>.Create(ArrayOps.MapArray(new BlockFromValueApply<T, TResult>(block), values));
                }
              case 1:
                {
                  var parameters = ((Cell<T>.ParameterCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new BlockParameterApply<T, TResult>(block), parameters));
                }
              case 2:
                {
                  var simulations = ((Cell<T>.SimulationCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new BlockSimulationApply2<T, TResult>(block), simulations));
                }
              case 3:
                {
                  var dynamics = ((Cell<T>.DynamicsCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new BlockDynamicsApply<T, TResult>(block), dynamics));
                }
              case 4:
                {
                  var blocks = ((Cell<T>.BlockCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new BlockApplyFunction<T, TResult>(block), blocks));
                }
              case 5:
                {
                  var eventives = ((Cell<T>.EventiveCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new BlockEventiveApply<T, TResult>(block), eventives));
                }
              // An eventive-pair argument has no mapper under a block function, so this pairing
              // always throws. The reverse pairing, an eventive-pair function with a block
              // argument, throws as well.
              case 6:
                throw new NumericException("The Block applicative cannot be applied to Expression Pair");
              default:
                throw new NumericException("Expected to see an applicative function.");
            }
          }
        case 5:
          {
            // In the eventive-function branch, the payload is an FSharpFunc from a Transact over
            // FSharpMap<string, object> to an Eventive of the function.
            var eventiveFunction = (Cell<FSharpFunc<T, TResult>>.EventiveCase)function;
            if (eventiveFunction.Item.Tag != 0)
              throw new NumericException("Expected to see an applicative function.");
            var eventive = ((Boxed<FSharpFunc<Transact<FSharpMap<string, object>>, Eventive<FSharpFunc<T, TResult>>>>.ScalarCase)eventiveFunction.Item).Item;
            switch (argument.Tag) {
              case 0:
                {
                  var values = ((Cell<T>.ConstantCase)argument).Item;
                  // Every argument shape in this branch, constants included, goes directly to a
                  // mapper holding the eventive function; none is converted first.
                  return Cell<TResult>.Create(ArrayOps.MapArray(new EventiveValueApply<T, TResult>(eventive), values));
                }
              case 1:
                {
                  var parameters = ((Cell<T>.ParameterCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new EventiveParameterLift<T, TResult>(eventive), parameters));
                }
              case 2:
                {
                  var simulations = ((Cell<T>.SimulationCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new EventiveSimulationLift<T, TResult>(eventive), simulations));
                }
              case 3:
                {
                  var dynamics = ((Cell<T>.DynamicsCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new DynamicsEventiveApply<T, TResult>(eventive), dynamics));
                }
              case 4:
                {
                  var blocks = ((Cell<T>.BlockCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new BlockEventiveMap<T, TResult>(eventive), blocks));
                }
              case 5:
                {
                  var eventives = ((Cell<T>.EventiveCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new ApplyEventiveClosure<T, TResult>(eventive), eventives));
                }
              case 6:
                {
                  var eventivePairs = ((Cell<T>.EventivePairArgCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new ApplyTupleEventiveClosure<T, TResult>(eventive), eventivePairs));
                }
              default:
                throw new NumericException("Expected to see an applicative function.");
            }
          }
        case 6:
          {
            // In the eventive-pair branch, the payload takes a Tuple of two Transact values over
            // FSharpMap<string, object> and yields an Eventive of the function.
            var eventivePairFunction = (Cell<FSharpFunc<T, TResult>>.EventivePairArgCase)function;
            if (eventivePairFunction.Item.Tag != 0)
              throw new NumericException("Expected to see an applicative function.");
            var eventivePair = ((Boxed<FSharpFunc<Tuple<Transact<FSharpMap<string, object>>, Transact<FSharpMap<string, object>>>, Eventive<FSharpFunc<T, TResult>>>>.ScalarCase)eventivePairFunction.Item).Item;
            switch (argument.Tag) {
              case 0:
                {
                  var values = ((Cell<T>.ConstantCase)argument).Item;
                  // As in the eventive branch, each argument payload goes straight to a closure
                  // built around eventivePair, with no conversion step.
                  return Cell<TResult>.Create(ArrayOps.MapArray(new ApplyPairParameterClosure<T, TResult>(eventivePair), values));
                }
              case 1:
                {
                  var parameters = ((Cell<T>.ParameterCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new ParameterApplyClosure<T, TResult>(eventivePair), parameters));
                }
              case 2:
                {
                  var simulations = ((Cell<T>.SimulationCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new SimulationApplyClosure<T, TResult>(eventivePair), simulations));
                }
              case 3:
                {
                  var dynamics = ((Cell<T>.DynamicsCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new DynamicsApplyClosure<T, TResult>(eventivePair), dynamics));
                }
              case 4:
                // Block is the only argument shape this branch refuses. Together with the refusal
                // in the block branch, this means block and eventive pair never combine in either
                // order.
                throw new NumericException("The Expression Pair applicative cannot be applied to Block");
              case 5:
                {
                  var eventives = ((Cell<T>.EventiveCase)argument).Item;
                  return Cell<TResult>.Create(ArrayOps.MapArray(new ApplyTupleFirstClosure<T, TResult>(eventivePair), eventives));
                }
              case 6:
                {
                  var eventivePairs = ((Cell<T>.EventivePairArgCase)argument).Item;
                  // Both sides are eventive pairs here, and the payload reaches
                  // ApplyTupleSwapClosure unconverted.
                  return Cell<TResult>.Create(ArrayOps.MapArray(new ApplyTupleSwapClosure<T, TResult>(eventivePair), eventivePairs));
                }
              default:
                throw new NumericException("Expected to see an applicative function.");
            }
          }
        // Reached when the function's Tag is outside 0 through 6, in which case the argument is
        // never inspected.
        default:
          throw new NumericException("Expected to see an applicative function.");
      }
    }
  }
}
