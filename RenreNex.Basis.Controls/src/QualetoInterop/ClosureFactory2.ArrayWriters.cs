/*
 * Builds F# closures that fold simulation values into a shared FSharpRef accumulator through a
 * curried Combiner. On the parameter path, Array5ParameterRunner seeds a fresh accumulator from
 * Initial and hands it down a chain of writers. Each writer unwraps one Array level in order,
 * until SingleParameterWriter reads a value at the Run and folds it in. The simulation chain nests
 * the same way, but its leaf hands the update to ClosureFactory2.A, and the dynamics path walks
 * every level in one nested loop at a Point. Eventive handlers fold their results with a shared
 * Flag that records whether the accumulator has been seeded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace QualetoInterop
{
  public static partial class ClosureFactory2
  {
      /// <summary>
      /// Applies each function in Eventives to the same Transacts pair, then evaluates the
      /// resulting eventive at the point and folds its value into Accumulator, in enumeration
      /// order.
      /// </summary>
      [Serializable]
      internal sealed class TransactSequenceHandler<T> : FSharpFunc<global::Simulation.Qualeto.Point, Unit>
      {
          /// <summary>
          /// Curried fold step, called as Combiner(accumulated)(next).
          /// </summary>
          public FSharpFunc<T, FSharpFunc<T, T>> Combiner;

          /// <summary>
          /// Passed unchanged to every function in Eventives; each function builds its eventive
          /// from this pair.
          /// </summary>
          public Tuple<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>> Transacts;

          /// <summary>
          /// Shared with every EventiveAssignment this handler creates, so all values land in one
          /// cell that the caller holding the same ref can read.
          /// </summary>
          public FSharpRef<T> Accumulator;

          /// <summary>
          /// False until a first value has been stored. Nothing here resets it, so a second Invoke
          /// continues the earlier fold instead of restarting it.
          /// </summary>
          public FSharpRef<bool> Flag;

          /// <summary>
          /// Enumerated anew on each Invoke, so a lazy sequence is re-evaluated every time.
          /// </summary>
          [DebuggerBrowsable(DebuggerBrowsableState.Never)]
          public IEnumerable<FSharpFunc<Tuple<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Eventive<T>>> Eventives;

          /// <summary>
          /// Stores the references as given. FSharpRef is a reference type, so Accumulator and Flag
          /// stay shared with the caller and are not copied.
          /// </summary>
          [DebuggerNonUserCode]
          internal TransactSequenceHandler(FSharpFunc<T, FSharpFunc<T, T>> combiner, Tuple<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>> transacts, FSharpRef<T> accumulator, FSharpRef<bool> flag, IEnumerable<FSharpFunc<Tuple<global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>, global::Simulation.Qualeto.Blocks.Transact<FSharpMap<string, object>>>, global::Simulation.Qualeto.Eventive<T>>> eventives)
          {
              Combiner = combiner;
              Transacts = transacts;
              Accumulator = accumulator;
              Flag = flag;
              Eventives = eventives;
          }
          public override Unit Invoke(global::Simulation.Qualeto.Point point)
          {
              // Each function is applied and its eventive evaluated at once, so the order of
              // Eventives is the order of combination. That order matters when Combiner is not
              // commutative.
              foreach (var eventive in Eventives)
              {
                  new EventiveAssignment<T>(Combiner, Accumulator, Flag, eventive.Invoke(Transacts)).Invoke(point);
              }
              // F# represents the unit value as null, so these Unit closures return null.
              return null;
          }
      }

      /// <summary>
      /// Evaluates one eventive at a point and merges its value into the shared accumulator,
      /// treating the first value as the seed.
      /// </summary>
      [Serializable]
      internal sealed class EventiveAssignment<T> : FSharpFunc<global::Simulation.Qualeto.Point, Unit>
      {
          /// <summary>
          /// Called as Combiner(accumulated)(new value), and only once Flag is true.
          /// </summary>
          public FSharpFunc<T, FSharpFunc<T, T>> Combiner;

          /// <summary>
          /// Shared cell that receives the merged value; other assignments built with the same ref
          /// fold into it too.
          /// </summary>
          public FSharpRef<T> Accumulator;

          /// <summary>
          /// Tells Invoke whether Accumulator already holds a real value. Until it does,
          /// Accumulator's contents are overwritten, not combined.
          /// </summary>
          public FSharpRef<bool> Flag;

          [DebuggerBrowsable(DebuggerBrowsableState.Never)]
          public global::Simulation.Qualeto.Eventive<T> Eventive;

          [DebuggerNonUserCode]
          internal EventiveAssignment(FSharpFunc<T, FSharpFunc<T, T>> combiner, FSharpRef<T> accumulator, FSharpRef<bool> flag, global::Simulation.Qualeto.Eventive<T> eventive)
          {
              Combiner = combiner;
              Accumulator = accumulator;
              Flag = flag;
              Eventive = eventive;
          }
          /// <summary>
          /// The first value starts the accumulator; each later one is combined into it.
          /// </summary>
          public override Unit Invoke(global::Simulation.Qualeto.Point point)
          {
              // The eventive is evaluated before anything is written, so if it throws, Accumulator
              // and Flag both keep their previous values.
              T value = Eventive.Invoke.Invoke(point);
              // Example with Combiner = max: with Flag false, value 4 stores 4; with Flag true,
              // value 7 stores max(4, 7) = 7; a later value 2 keeps 7.
              Accumulator.contents = Flag.contents ? FSharpFunc<T, T>.InvokeFast(Combiner, Accumulator.contents, value) : value;
              // Set after the store, so the very first value is written as-is and never combined
              // with whatever Accumulator held before.
              Flag.contents = true;
              return null;
          }
      }

      /// <summary>
      /// Reads the referenced cell when invoked, not when built, so it sees writes made to the ref
      /// after construction.
      /// </summary>
      [Serializable]
      internal sealed class RefReadEventive3<T> : FSharpFunc<global::Simulation.Qualeto.Point, T>
      {
          public FSharpRef<T> Reference;

          [DebuggerNonUserCode]
          internal RefReadEventive3(FSharpRef<T> reference)
          {
              Reference = reference;
          }

          public override T Invoke(global::Simulation.Qualeto.Point point)
          {
              global::Simulation.Qualeto.Eventive<T> eventive;
              // Contents are captured at this moment; writes to the ref later on do not change
              // this call's result.
              T value = Reference.contents;
              // Wraps the captured value in an Eventive over ConstantPointValue and evaluates it
              // at the same point.
              eventive = new global::Simulation.Qualeto.Eventive<T>(new ConstantPointValue<T>(value));
              return eventive.Invoke.Invoke(point);
          }
      }

      /// <summary>
      /// Runs Before only for its effects and discards its unit result, then returns After's value
      /// at the same point.
      /// </summary>
      [Serializable]
      internal sealed class SequencedEventive<T> : FSharpFunc<global::Simulation.Qualeto.Point, T>
      {
          [DebuggerBrowsable(DebuggerBrowsableState.Never)]
          public global::Simulation.Qualeto.Eventive<Unit> Before;

          [DebuggerBrowsable(DebuggerBrowsableState.Never)]
          public global::Simulation.Qualeto.Eventive<T> After;

          [DebuggerNonUserCode]
          internal SequencedEventive(global::Simulation.Qualeto.Eventive<Unit> before, global::Simulation.Qualeto.Eventive<T> after)
          {
              Before = before;
              After = after;
          }

          public override T Invoke(global::Simulation.Qualeto.Point point)
          {
              // Must run first, because After may read state, such as a ref accumulator, that
              // Before writes.
              Before.Invoke.Invoke(point);
              return After.Invoke.Invoke(point);
          }
      }

      /// <summary>
      /// Returns Value for any point and ignores the point argument.
      /// </summary>
      [Serializable]
      internal sealed class ConstantPointValue<T> : FSharpFunc<global::Simulation.Qualeto.Point, T>
      {
          [DebuggerBrowsable(DebuggerBrowsableState.Never)]
          public T Value;

          [DebuggerNonUserCode]
          internal ConstantPointValue(T value)
          {
              Value = value;
          }

          public override T Invoke(global::Simulation.Qualeto.Point point)
          {
              return Value;
          }
      }

      /// <summary>
      /// Start of the parameter fold. Each Invoke begins from Initial in a new ref, walks every
      /// nested parameter at the run and returns the final state.
      /// </summary>
      [Serializable]
      internal sealed class Array5ParameterRunner<TState, TItem> : FSharpFunc<global::Simulation.Qualeto.Run, TState>
      {
          public FSharpFunc<TState, FSharpFunc<TItem, TState>> Combiner;

          /// <summary>
          /// Copied into a fresh FSharpRef on each Invoke, so separate runs never see each other's
          /// partial results.
          /// </summary>
          public TState Initial;

          /// <summary>
          /// Its Array holds the Array4 levels that Array4ParameterWriter walks.
          /// </summary>
          public global::Simulation.Qualeto.Results.Array5<global::Simulation.Qualeto.Parameter<TItem>> Parameters;

          [DebuggerNonUserCode]
          internal Array5ParameterRunner(FSharpFunc<TState, FSharpFunc<TItem, TState>> combiner, TState initial, global::Simulation.Qualeto.Results.Array5<global::Simulation.Qualeto.Parameter<TItem>> parameters)
          {
              Combiner = combiner;
              Initial = initial;
              Parameters = parameters;
          }
          public override TState Invoke(global::Simulation.Qualeto.Run run)
          {
              // Created per call, because one accumulator shared across runs would carry state
              // from one run into the next.
              FSharpRef<TState> accumulator = new FSharpRef<TState>(Initial);
              // Example with Combiner = (+), Initial = 0 and leaf parameters yielding 2, 3 and 5
              // in order: 0+2 = 2, 2+3 = 5, 5+5 = 10 is returned. With no leaves at all, Initial
              // is returned.
              new Array4ParameterWriter<TState, TItem>(Combiner, accumulator, Parameters.Array).Invoke(run);
              return accumulator.contents;
          }
      }

      /// <summary>
      /// One level of the nested walk. For each Array4 item it passes the same Combiner and
      /// Accumulator down to an Array3ParameterWriter over that item's Array.
      /// </summary>
      [Serializable]
      internal sealed class Array4ParameterWriter<TState, TItem> : FSharpFunc<global::Simulation.Qualeto.Run, Unit>
      {
          public FSharpFunc<TState, FSharpFunc<TItem, TState>> Combiner;

          /// <summary>
          /// The same ref is passed unchanged to every nested writer, so all leaves update one
          /// cell.
          /// </summary>
          public FSharpRef<TState> Accumulator;

          [DebuggerBrowsable(DebuggerBrowsableState.Never)]
          public IEnumerable<global::Simulation.Qualeto.Results.Array4<global::Simulation.Qualeto.Parameter<TItem>>> Results;

          [DebuggerNonUserCode]
          internal Array4ParameterWriter(FSharpFunc<TState, FSharpFunc<TItem, TState>> combiner, FSharpRef<TState> accumulator, IEnumerable<global::Simulation.Qualeto.Results.Array4<global::Simulation.Qualeto.Parameter<TItem>>> results)
          {
              Combiner = combiner;
              Accumulator = accumulator;
              Results = results;
          }
          public override Unit Invoke(global::Simulation.Qualeto.Run run)
          {
              foreach (var item in Results)
              {
                  // Each new writer holds no state except the shared Accumulator, so the items are
                  // folded strictly in enumeration order.
                  new Array3ParameterWriter<TState, TItem>(Combiner, Accumulator, item.Array).Invoke(run);
              }
              return null;
          }
      }

      /// <summary>
      /// Reads the ref's current contents on each Invoke and returns them through a constant
      /// Parameter evaluated at the same run.
      /// </summary>
      [Serializable]
      internal sealed class RefParameterReader<T> : FSharpFunc<global::Simulation.Qualeto.Run, T>
      {
          public FSharpRef<T> Reference;

          [DebuggerNonUserCode]
          internal RefParameterReader(FSharpRef<T> reference)
          {
              Reference = reference;
          }

          public override T Invoke(global::Simulation.Qualeto.Run run)
          {
              global::Simulation.Qualeto.Parameter<T> parameter;
              // The read happens on every Invoke, so the result follows the latest write to the
              // ref.
              T value = Reference.contents;
              parameter = new global::Simulation.Qualeto.Parameter<T>(new ConstantRunValue<T>(value));
              return parameter.Invoke.Invoke(run);
          }
      }

      /// <summary>
      /// Evaluates Before for its effect and then returns Parameter's value, both at the same run.
      /// </summary>
      [Serializable]
      internal sealed class SequencedParameter<T> : FSharpFunc<global::Simulation.Qualeto.Run, T>
      {
          [DebuggerBrowsable(DebuggerBrowsableState.Never)]
          public global::Simulation.Qualeto.Parameter<Unit> Before;

          [DebuggerBrowsable(DebuggerBrowsableState.Never)]
          public global::Simulation.Qualeto.Parameter<T> Parameter;

          [DebuggerNonUserCode]
          internal SequencedParameter(global::Simulation.Qualeto.Parameter<Unit> before, global::Simulation.Qualeto.Parameter<T> parameter)
          {
              Before = before;
              Parameter = parameter;
          }

          public override T Invoke(global::Simulation.Qualeto.Run run)
          {
              // The order matters, because Parameter may depend on state that Before has just
              // written.
              Before.Invoke.Invoke(run);
              return Parameter.Invoke.Invoke(run);
          }
      }

      /// <summary>
      /// Next level down: each Array3 item's Array is handed to an Array2ParameterWriter with the
      /// shared accumulator.
      /// </summary>
      [Serializable]
      internal sealed class Array3ParameterWriter<TState, TItem> : FSharpFunc<global::Simulation.Qualeto.Run, Unit>
      {
          public FSharpFunc<TState, FSharpFunc<TItem, TState>> Combiner;

          public FSharpRef<TState> Accumulator;

          [DebuggerBrowsable(DebuggerBrowsableState.Never)]
          public IEnumerable<global::Simulation.Qualeto.Results.Array3<global::Simulation.Qualeto.Parameter<TItem>>> Results;

          [DebuggerNonUserCode]
          internal Array3ParameterWriter(FSharpFunc<TState, FSharpFunc<TItem, TState>> combiner, FSharpRef<TState> accumulator, IEnumerable<global::Simulation.Qualeto.Results.Array3<global::Simulation.Qualeto.Parameter<TItem>>> results)
          {
              Combiner = combiner;
              Accumulator = accumulator;
              Results = results;
          }
          public override Unit Invoke(global::Simulation.Qualeto.Run run)
          {
              foreach (var item in Results)
              {
                  new Array2ParameterWriter<TState, TItem>(Combiner, Accumulator, item.Array).Invoke(run);
              }
              return null;
          }
      }

      /// <summary>
      /// Hands each Array2 item's Array to an Array1ParameterWriter; nothing is combined at this
      /// level.
      /// </summary>
      [Serializable]
      internal sealed class Array2ParameterWriter<TState, TItem> : FSharpFunc<global::Simulation.Qualeto.Run, Unit>
      {
          public FSharpFunc<TState, FSharpFunc<TItem, TState>> Combiner;

          public FSharpRef<TState> Accumulator;

          [DebuggerBrowsable(DebuggerBrowsableState.Never)]
          public IEnumerable<global::Simulation.Qualeto.Results.Array2<global::Simulation.Qualeto.Parameter<TItem>>> Results;

          [DebuggerNonUserCode]
          internal Array2ParameterWriter(FSharpFunc<TState, FSharpFunc<TItem, TState>> combiner, FSharpRef<TState> accumulator, IEnumerable<global::Simulation.Qualeto.Results.Array2<global::Simulation.Qualeto.Parameter<TItem>>> results)
          {
              Combiner = combiner;
              Accumulator = accumulator;
              Results = results;
          }
          public override Unit Invoke(global::Simulation.Qualeto.Run run)
          {
              foreach (var item in Results)
              {
                  new Array1ParameterWriter<TState, TItem>(Combiner, Accumulator, item.Array).Invoke(run);
              }
              return null;
          }
      }

      /// <summary>
      /// Last array level: each Array1 item's Array is a flat sequence of parameters, passed to
      /// ParameterSequenceWriter.
      /// </summary>
      [Serializable]
      internal sealed class Array1ParameterWriter<TState, TItem> : FSharpFunc<global::Simulation.Qualeto.Run, Unit>
      {
          public FSharpFunc<TState, FSharpFunc<TItem, TState>> Combiner;

          public FSharpRef<TState> Accumulator;

          [DebuggerBrowsable(DebuggerBrowsableState.Never)]
          public IEnumerable<global::Simulation.Qualeto.Results.Array1<global::Simulation.Qualeto.Parameter<TItem>>> Results;

          [DebuggerNonUserCode]
          internal Array1ParameterWriter(FSharpFunc<TState, FSharpFunc<TItem, TState>> combiner, FSharpRef<TState> accumulator, IEnumerable<global::Simulation.Qualeto.Results.Array1<global::Simulation.Qualeto.Parameter<TItem>>> results)
          {
              Combiner = combiner;
              Accumulator = accumulator;
              Results = results;
          }
          public override Unit Invoke(global::Simulation.Qualeto.Run run)
          {
              foreach (var item in Results)
              {
                  new ParameterSequenceWriter<TState, TItem>(Combiner, Accumulator, item.Array).Invoke(run);
              }
              return null;
          }
      }

      /// <summary>
      /// Folds a flat sequence of parameters, one SingleParameterWriter per element, in enumeration
      /// order. An empty sequence leaves Accumulator unchanged.
      /// </summary>
      [Serializable]
      internal sealed class ParameterSequenceWriter<TState, TItem> : FSharpFunc<global::Simulation.Qualeto.Run, Unit>
      {
          public FSharpFunc<TState, FSharpFunc<TItem, TState>> Combiner;

          public FSharpRef<TState> Accumulator;

          [DebuggerBrowsable(DebuggerBrowsableState.Never)]
          public IEnumerable<global::Simulation.Qualeto.Parameter<TItem>> Parameters;

          [DebuggerNonUserCode]
          internal ParameterSequenceWriter(FSharpFunc<TState, FSharpFunc<TItem, TState>> combiner, FSharpRef<TState> accumulator, IEnumerable<global::Simulation.Qualeto.Parameter<TItem>> parameters)
          {
              Combiner = combiner;
              Accumulator = accumulator;
              Parameters = parameters;
          }
          public override Unit Invoke(global::Simulation.Qualeto.Run run)
          {
              foreach (var parameter in Parameters)
              {
                  new SingleParameterWriter<TState, TItem>(Combiner, Accumulator, parameter).Invoke(run);
              }
              return null;
          }
      }

      /// <summary>
      /// Leaf of the parameter walk: evaluates its parameter at the run and folds the value into
      /// Accumulator.
      /// </summary>
      [Serializable]
      internal sealed class SingleParameterWriter<TState, TItem> : FSharpFunc<global::Simulation.Qualeto.Run, Unit>
      {
          public FSharpFunc<TState, FSharpFunc<TItem, TState>> Combiner;

          public FSharpRef<TState> Accumulator;

          /// <summary>
          /// Evaluated once per Invoke, at the run given to Invoke.
          /// </summary>
          public global::Simulation.Qualeto.Parameter<TItem> Parameter;

          [DebuggerNonUserCode]
          internal SingleParameterWriter(FSharpFunc<TState, FSharpFunc<TItem, TState>> combiner, FSharpRef<TState> accumulator, global::Simulation.Qualeto.Parameter<TItem> parameter)
          {
              Combiner = combiner;
              Accumulator = accumulator;
              Parameter = parameter;
          }
          public override Unit Invoke(global::Simulation.Qualeto.Run run)
          {
              // The parameter is evaluated before the accumulator is read, so if it throws, the
              // accumulator keeps its previous value.
              TItem item = Parameter.Invoke.Invoke(run);
              // Unlike EventiveAssignment there is no first-value flag, so the current state is
              // always combined. For example, (+) on state 10 and item 4 stores 14.
              Accumulator.contents = FSharpFunc<TState, TItem>.InvokeFast(Combiner, Accumulator.contents, item);
              return null;
          }
      }

      /// <summary>
      /// Returns Value for any run and ignores the run argument. RefParameterReader uses it to lift
      /// a captured value into a Parameter.
      /// </summary>
      [Serializable]
      internal sealed class ConstantRunValue<T> : FSharpFunc<global::Simulation.Qualeto.Run, T>
      {
          [DebuggerBrowsable(DebuggerBrowsableState.Never)]
          public T Value;

          [DebuggerNonUserCode]
          internal ConstantRunValue(T value)
          {
              Value = value;
          }

          public override T Invoke(global::Simulation.Qualeto.Run run)
          {
              return Value;
          }
      }

      /// <summary>
      /// Passes Combiner, Initial and Simulations to ClosureFactory2.A with null as the last
      /// argument, then runs the returned simulation at the same run and returns its state.
      /// </summary>
      [Serializable]
      internal sealed class Array5SimulationRunner<TState, TItem> : FSharpFunc<global::Simulation.Qualeto.Run, TState>
      {
          public FSharpFunc<TState, FSharpFunc<TItem, TState>> Combiner;

          public TState Initial;

          /// <summary>
          /// Passed whole to ClosureFactory2.A rather than unwrapped here.
          /// </summary>
          public global::Simulation.Qualeto.Results.Array5<global::Simulation.Qualeto.Simulation<TItem>> Simulations;

          [DebuggerNonUserCode]
          internal Array5SimulationRunner(FSharpFunc<TState, FSharpFunc<TItem, TState>> combiner, TState initial, global::Simulation.Qualeto.Results.Array5<global::Simulation.Qualeto.Simulation<TItem>> simulations)
          {
              Combiner = combiner;
              Initial = initial;
              Simulations = simulations;
          }

          public override TState Invoke(global::Simulation.Qualeto.Run run)
          {
              global::Simulation.Qualeto.Simulation<TState> simulation = ClosureFactory2.A<TState, TItem>(Combiner, Initial, Simulations, null);
              return simulation.Invoke.Invoke(run);
          }
      }

      /// <summary>
      /// Simulation counterpart of Array4ParameterWriter: each Array4 item's Array goes to an
      /// Array3SimulationWriter that shares the same Accumulator.
      /// </summary>
      [Serializable]
      internal sealed class Array4SimulationWriter<TState, TItem> : FSharpFunc<global::Simulation.Qualeto.Run, Unit>
      {
          public FSharpFunc<TState, FSharpFunc<TItem, TState>> Combiner;

          public FSharpRef<TState> Accumulator;

          [DebuggerBrowsable(DebuggerBrowsableState.Never)]
          public IEnumerable<global::Simulation.Qualeto.Results.Array4<global::Simulation.Qualeto.Simulation<TItem>>> Results;

          [DebuggerNonUserCode]
          internal Array4SimulationWriter(FSharpFunc<TState, FSharpFunc<TItem, TState>> combiner, FSharpRef<TState> accumulator, IEnumerable<global::Simulation.Qualeto.Results.Array4<global::Simulation.Qualeto.Simulation<TItem>>> results)
          {
              Combiner = combiner;
              Accumulator = accumulator;
              Results = results;
          }
          public override Unit Invoke(global::Simulation.Qualeto.Run run)
          {
              foreach (var item in Results)
              {
                  new Array3SimulationWriter<TState, TItem>(Combiner, Accumulator, item.Array).Invoke(run);
              }
              return null;
          }
      }

      /// <summary>
      /// On every Invoke, builds a simulation from the ref via ClosureFactory2.B, passing null as
      /// the second argument, and runs it at the current run.
      /// </summary>
      [Serializable]
      internal sealed class RefSimulationReader<T> : FSharpFunc<global::Simulation.Qualeto.Run, T>
      {
          public FSharpRef<T> Reference;

          [DebuggerNonUserCode]
          internal RefSimulationReader(FSharpRef<T> reference)
          {
              Reference = reference;
          }

          public override T Invoke(global::Simulation.Qualeto.Run run)
          {
              global::Simulation.Qualeto.Simulation<T> simulation = ClosureFactory2.B<T>(Reference, null);
              return simulation.Invoke.Invoke(run);
          }
      }

      /// <summary>
      /// Runs Before for its effects and discards the result, then returns Simulation's value, both
      /// at the same run.
      /// </summary>
      [Serializable]
      internal sealed class SequencedSimulation<T> : FSharpFunc<global::Simulation.Qualeto.Run, T>
      {
          [DebuggerBrowsable(DebuggerBrowsableState.Never)]
          public global::Simulation.Qualeto.Simulation<Unit> Before;

          [DebuggerBrowsable(DebuggerBrowsableState.Never)]
          public global::Simulation.Qualeto.Simulation<T> Simulation;

          [DebuggerNonUserCode]
          internal SequencedSimulation(global::Simulation.Qualeto.Simulation<Unit> before, global::Simulation.Qualeto.Simulation<T> simulation)
          {
              Before = before;
              Simulation = simulation;
          }

          public override T Invoke(global::Simulation.Qualeto.Run run)
          {
              // Before must complete first; swapping the calls would let Simulation see state that
              // Before has not yet written.
              Before.Invoke.Invoke(run);
              return Simulation.Invoke.Invoke(run);
          }
      }

      /// <summary>
      /// Each Array3 item's Array is walked by an Array2SimulationWriter with the shared
      /// accumulator.
      /// </summary>
      [Serializable]
      internal sealed class Array3SimulationWriter<TState, TItem> : FSharpFunc<global::Simulation.Qualeto.Run, Unit>
      {
          public FSharpFunc<TState, FSharpFunc<TItem, TState>> Combiner;

          public FSharpRef<TState> Accumulator;

          [DebuggerBrowsable(DebuggerBrowsableState.Never)]
          public IEnumerable<global::Simulation.Qualeto.Results.Array3<global::Simulation.Qualeto.Simulation<TItem>>> Results;

          [DebuggerNonUserCode]
          internal Array3SimulationWriter(FSharpFunc<TState, FSharpFunc<TItem, TState>> combiner, FSharpRef<TState> accumulator, IEnumerable<global::Simulation.Qualeto.Results.Array3<global::Simulation.Qualeto.Simulation<TItem>>> results)
          {
              Combiner = combiner;
              Accumulator = accumulator;
              Results = results;
          }
          public override Unit Invoke(global::Simulation.Qualeto.Run run)
          {
              foreach (var item in Results)
              {
                  new Array2SimulationWriter<TState, TItem>(Combiner, Accumulator, item.Array).Invoke(run);
              }
              return null;
          }
      }

      /// <summary>
      /// Each Array2 item's Array is walked by an Array1SimulationWriter; this level only descends.
      /// </summary>
      [Serializable]
      internal sealed class Array2SimulationWriter<TState, TItem> : FSharpFunc<global::Simulation.Qualeto.Run, Unit>
      {
          public FSharpFunc<TState, FSharpFunc<TItem, TState>> Combiner;

          public FSharpRef<TState> Accumulator;

          [DebuggerBrowsable(DebuggerBrowsableState.Never)]
          public IEnumerable<global::Simulation.Qualeto.Results.Array2<global::Simulation.Qualeto.Simulation<TItem>>> Results;

          [DebuggerNonUserCode]
          internal Array2SimulationWriter(FSharpFunc<TState, FSharpFunc<TItem, TState>> combiner, FSharpRef<TState> accumulator, IEnumerable<global::Simulation.Qualeto.Results.Array2<global::Simulation.Qualeto.Simulation<TItem>>> results)
          {
              Combiner = combiner;
              Accumulator = accumulator;
              Results = results;
          }
          public override Unit Invoke(global::Simulation.Qualeto.Run run)
          {
              foreach (var item in Results)
              {
                  new Array1SimulationWriter<TState, TItem>(Combiner, Accumulator, item.Array).Invoke(run);
              }
              return null;
          }
      }

      /// <summary>
      /// Each Array1 item's Array is a flat sequence of simulations, handed to
      /// SimulationSequenceWriter.
      /// </summary>
      [Serializable]
      internal sealed class Array1SimulationWriter<TState, TItem> : FSharpFunc<global::Simulation.Qualeto.Run, Unit>
      {
          public FSharpFunc<TState, FSharpFunc<TItem, TState>> Combiner;

          public FSharpRef<TState> Accumulator;

          [DebuggerBrowsable(DebuggerBrowsableState.Never)]
          public IEnumerable<global::Simulation.Qualeto.Results.Array1<global::Simulation.Qualeto.Simulation<TItem>>> Results;

          [DebuggerNonUserCode]
          internal Array1SimulationWriter(FSharpFunc<TState, FSharpFunc<TItem, TState>> combiner, FSharpRef<TState> accumulator, IEnumerable<global::Simulation.Qualeto.Results.Array1<global::Simulation.Qualeto.Simulation<TItem>>> results)
          {
              Combiner = combiner;
              Accumulator = accumulator;
              Results = results;
          }
          public override Unit Invoke(global::Simulation.Qualeto.Run run)
          {
              foreach (var item in Results)
              {
                  new SimulationSequenceWriter<TState, TItem>(Combiner, Accumulator, item.Array).Invoke(run);
              }
              return null;
          }
      }

      /// <summary>
      /// Runs each simulation of the flat sequence in order through a SingleSimulationWriter; an
      /// empty sequence changes nothing.
      /// </summary>
      [Serializable]
      internal sealed class SimulationSequenceWriter<TState, TItem> : FSharpFunc<global::Simulation.Qualeto.Run, Unit>
      {
          public FSharpFunc<TState, FSharpFunc<TItem, TState>> Combiner;

          public FSharpRef<TState> Accumulator;

          [DebuggerBrowsable(DebuggerBrowsableState.Never)]
          public IEnumerable<global::Simulation.Qualeto.Simulation<TItem>> Simulations;

          [DebuggerNonUserCode]
          internal SimulationSequenceWriter(FSharpFunc<TState, FSharpFunc<TItem, TState>> combiner, FSharpRef<TState> accumulator, IEnumerable<global::Simulation.Qualeto.Simulation<TItem>> simulations)
          {
              Combiner = combiner;
              Accumulator = accumulator;
              Simulations = simulations;
          }
          public override Unit Invoke(global::Simulation.Qualeto.Run run)
          {
              foreach (var simulation in Simulations)
              {
                  new SingleSimulationWriter<TState, TItem>(Combiner, Accumulator, simulation).Invoke(run);
              }
              return null;
          }
      }

      /// <summary>
      /// Leaf of the simulation walk. It evaluates its simulation at the run, builds an update with
      /// ClosureFactory2.A from Combiner, Accumulator and the item, and runs that update at the
      /// same run.
      /// </summary>
      [Serializable]
      internal sealed class SingleSimulationWriter<TState, TItem> : FSharpFunc<global::Simulation.Qualeto.Run, Unit>
      {
          public FSharpFunc<TState, FSharpFunc<TItem, TState>> Combiner;

          public FSharpRef<TState> Accumulator;

          /// <summary>
          /// Evaluated once per Invoke, before the update is built.
          /// </summary>
          public global::Simulation.Qualeto.Simulation<TItem> Simulation;

          [DebuggerNonUserCode]
          internal SingleSimulationWriter(FSharpFunc<TState, FSharpFunc<TItem, TState>> combiner, FSharpRef<TState> accumulator, global::Simulation.Qualeto.Simulation<TItem> simulation)
          {
              Combiner = combiner;
              Accumulator = accumulator;
              Simulation = simulation;
          }

          public override Unit Invoke(global::Simulation.Qualeto.Run run)
          {
              // The item is computed first, so the update is built from an already known value.
              TItem item = Simulation.Invoke.Invoke(run);
              global::Simulation.Qualeto.Simulation<Unit> update = ClosureFactory2.A<TState, TItem>(Combiner, Accumulator, item);
              // Returns the update's own result, whatever that Simulation<Unit> produces.
              return update.Invoke.Invoke(run);
          }
      }

      /// <summary>
      /// Returns Value for any run and ignores the run argument.
      /// </summary>
      [Serializable]
      internal sealed class ConstantRunOutput<T> : FSharpFunc<global::Simulation.Qualeto.Run, T>
      {
          [DebuggerBrowsable(DebuggerBrowsableState.Never)]
          public T Value;

          [DebuggerNonUserCode]
          internal ConstantRunOutput(T value)
          {
              Value = value;
          }

          public override T Invoke(global::Simulation.Qualeto.Run run)
          {
              return Value;
          }
      }

      /// <summary>
      /// Passes Combiner, Initial and Dynamics to ClosureFactory2.A with null as the last argument,
      /// then evaluates the returned dynamics at the given point and returns its state.
      /// </summary>
      [Serializable]
      internal sealed class Array5DynamicsRunner<TState, TItem> : FSharpFunc<global::Simulation.Qualeto.Point, TState>
      {
          public FSharpFunc<TState, FSharpFunc<TItem, TState>> Combiner;

          public TState Initial;

          public global::Simulation.Qualeto.Results.Array5<global::Simulation.Qualeto.Dynamics<TItem>> Dynamics;

          [DebuggerNonUserCode]
          internal Array5DynamicsRunner(FSharpFunc<TState, FSharpFunc<TItem, TState>> combiner, TState initial, global::Simulation.Qualeto.Results.Array5<global::Simulation.Qualeto.Dynamics<TItem>> dynamics)
          {
              Combiner = combiner;
              Initial = initial;
              Dynamics = dynamics;
          }

          public override TState Invoke(global::Simulation.Qualeto.Point point)
          {
              global::Simulation.Qualeto.Dynamics<TState> dynamics = ClosureFactory2.A<TState, TItem>(Combiner, Initial, Dynamics, null);
              return dynamics.Invoke.Invoke(point);
          }
      }

      [Serializable]
      internal sealed partial class Array4DynamicsWriter<TState, TItem> : FSharpFunc<global::Simulation.Qualeto.Point, Unit>
      {
          /// <summary>
          /// Curried fold step, applied as Combiner(state)(value) for each dynamics value.
          /// </summary>
          public FSharpFunc<TState, FSharpFunc<TItem, TState>> Combiner;

          /// <summary>
          /// Holds the running state, which is read and replaced once per dynamics value. Nothing
          /// here resets it, so its contents before the call are the starting state.
          /// </summary>
          public FSharpRef<TState> Accumulator;

          /// <summary>
          /// Four nested array levels above the individual dynamics, enumerated afresh on each
          /// Invoke.
          /// </summary>
          [DebuggerBrowsable(DebuggerBrowsableState.Never)]
          public IEnumerable<global::Simulation.Qualeto.Results.Array4<global::Simulation.Qualeto.Dynamics<TItem>>> Results;
          /// <summary>
          /// Goes through the arrays down to their dynamics in order, folding each value in.
          /// </summary>
          public override Unit Invoke(global::Simulation.Qualeto.Point point)
          {
              // Same order as the parameter and simulation chains, but inlined: outermost array
              // first, then each inner Array in turn. For example, values 1 and 2 from one Array1
              // and 3 from the next fold as Combiner(Combiner(Combiner(s, 1), 2), 3).
              foreach (var array4 in Results)
                  foreach (var array3 in array4.Array)
                      foreach (var array2 in array3.Array)
                          foreach (var array1 in array2.Array)
                              foreach (var dynamics in array1.Array)
                                  Accumulator.contents = FSharpFunc<TState, TItem>.InvokeFast(Combiner, Accumulator.contents, dynamics.Invoke.Invoke(point));
              // Null is the unit value in compiled F# code.
              return null;
          }
      }
  }
}
