/*
 * Builds conditional and indexing combinators over Cell values, a tagged union whose Tag picks how
 * a value is held: a plain constant, a Parameter, Simulation, Dynamics or Block, or one of two
 * eventive function forms. UnlessTrue and WhenTrue chain a boolean cell with a follow-on
 * Simulation. They settle a constant condition at once, and otherwise pair the condition with next
 * in a bind object of the matching kind. Apply picks a common kind for two cells and converts the
 * first into it. ApplyAll folds the index cells against the source to find one kind, converts the
 * source and every index to it, and passes them to the matching ArrayOps call.
 */
using Microsoft.FSharp.Core;
using Simulation.Qualeto;
using Simulation.Qualeto.Blocks;
using TransactMap = Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>;
using TransactPair = System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>;

namespace QualetoInterop;

public static partial class ClosureFactory
{
  /// <summary>
  /// Chains condition before next. For a constant condition, true yields next unchanged and false
  /// yields a Simulation holding a constant-false cell, so the constant case acts as a
  /// short-circuit AND. For tags 1 and 2 the condition and next go straight into a Simulation-level
  /// bind. For tags 3 to 6 the bind is built in the condition's own kind and boxed in a new cell,
  /// and the returned Simulation carries that cell.
  /// </summary>
  [CompilationArgumentCounts(new int[] { 1, 1 })]
  public static Simulation<Cell<bool>> UnlessTrue(Cell<bool> condition, Simulation<Cell<bool>> next)
  {
    // Assigned only by branches that build a new cell; tags 1 and 2 and the constant-true path
    // return without it.
    Cell<bool> result;

    switch (condition.Tag)
    {
      case 1:
      {
        Cell<bool>.ParameterCase parameterCase = (Cell<bool>.ParameterCase)condition;
        Parameter<bool> parameter = ArrayOps.GetScalar<Parameter<bool>>(parameterCase.xv);
        return new Simulation<Cell<bool>>(new ParameterBind(next, parameter));
      }

      case 2:
      {
        Cell<bool>.SimulationCase simulationCase = (Cell<bool>.SimulationCase)condition;
        Simulation<bool> simulation = ArrayOps.GetScalar<Simulation<bool>>(simulationCase.xw);
        return new Simulation<Cell<bool>>(new ConditionalRun(next, simulation));
      }

      case 3:
      {
        Cell<bool>.DynamicsCase dynamicsCase = (Cell<bool>.DynamicsCase)condition;
        Dynamics<bool> dynamics = ArrayOps.GetScalar<Dynamics<bool>>(dynamicsCase.xx);
        // The bind stays inside Dynamics rather than being turned into a Simulation, so the
        // combined condition keeps the dynamics kind and the outer Simulation only wraps the
        // resulting cell.
        Dynamics<bool> combined = new Dynamics<bool>(new DynamicsBind(next, dynamics));
        result = Cell<bool>.Create(Boxed<Dynamics<bool>>.Scalar(combined));
        return new Simulation<Cell<bool>>(new DynamicsRun(result));
      }

      case 4:
      {
        Cell<bool>.BlockCase blockCase = (Cell<bool>.BlockCase)condition;
        Block<TransactMap, bool> block = ArrayOps.GetScalar<Block<TransactMap, bool>>(blockCase.xy);
        Block<TransactMap, bool> combined = new Block<TransactMap, bool>(new BlockBind(next, block));
        result = Cell<bool>.Create(Boxed<Block<TransactMap, bool>>.Scalar(combined));
        return new Simulation<Cell<bool>>(new BlockRun(result));
      }

      case 5:
      {
        Cell<bool>.EventiveCase eventiveCase = (Cell<bool>.EventiveCase)condition;
        FSharpFunc<TransactMap, Eventive<bool>> eventive = ArrayOps.GetScalar<FSharpFunc<TransactMap, Eventive<bool>>>(eventiveCase.xz);
        // The combined value is itself the eventive function over TransactMap, so it is boxed
        // directly with no extra wrapper type around it.
        FSharpFunc<TransactMap, Eventive<bool>> combined = new EventiveBind(next, eventive);
        result = Cell<bool>.Create(Boxed<FSharpFunc<TransactMap, Eventive<bool>>>.Scalar(combined));
        return new Simulation<Cell<bool>>(new ConstantRunValue2(result));
      }

      case 6:
      {
        Cell<bool>.EventivePairArgCase pairCase = (Cell<bool>.EventivePairArgCase)condition;
        FSharpFunc<TransactPair, Eventive<bool>> eventive = ArrayOps.GetScalar<FSharpFunc<TransactPair, Eventive<bool>>>(pairCase.ya);
        FSharpFunc<TransactPair, Eventive<bool>> combined = new TupleEventBind(next, eventive);
        result = Cell<bool>.Create(Boxed<FSharpFunc<TransactPair, Eventive<bool>>>.Scalar(combined));
        return new Simulation<Cell<bool>>(new RunValueHolder(result));
      }

      // Every tag other than 1 to 6 lands here and is cast to ConstantCase; a cell of another
      // subtype carrying such a tag would make the cast throw InvalidCastException.
      default:
      {
        Cell<bool>.ConstantCase constantCase = (Cell<bool>.ConstantCase)condition;

        // Example: a constant true returns next itself, so next's outcome becomes the result. A
        // constant false never touches next and produces false.
        if (ArrayOps.GetScalar<bool>(constantCase.xu))
          return next;

        result = Cell<bool>.Create(Boxed<bool>.Scalar(false));
        return new Simulation<Cell<bool>>(new ConstantOutcomeRun(result));
      }
    }
  }

  /// <summary>
  /// Mirrors UnlessTrue with the constant outcomes swapped. A constant true yields a Simulation
  /// holding a constant-true cell without next, and a constant false yields next unchanged, so the
  /// constant case acts as a short-circuit OR. Non-constant conditions are paired with next through
  /// the Alt bind types, in the condition's own kind for tags 3 to 6.
  /// </summary>
  [CompilationArgumentCounts(new int[] { 1, 1 })]
  public static Simulation<Cell<bool>> WhenTrue(Cell<bool> condition, Simulation<Cell<bool>> next)
  {
    Cell<bool> result;

    switch (condition.Tag)
    {
      case 1:
      {
        Cell<bool>.ParameterCase parameterCase = (Cell<bool>.ParameterCase)condition;
        Parameter<bool> parameter = ArrayOps.GetScalar<Parameter<bool>>(parameterCase.xv);
        return new Simulation<Cell<bool>>(new ParameterBindAlt(next, parameter));
      }

      case 2:
      {
        Cell<bool>.SimulationCase simulationCase = (Cell<bool>.SimulationCase)condition;
        Simulation<bool> simulation = ArrayOps.GetScalar<Simulation<bool>>(simulationCase.xw);
        return new Simulation<Cell<bool>>(new SimulationBindAlt(next, simulation));
      }

      case 3:
      {
        Cell<bool>.DynamicsCase dynamicsCase = (Cell<bool>.DynamicsCase)condition;
        Dynamics<bool> dynamics = ArrayOps.GetScalar<Dynamics<bool>>(dynamicsCase.xx);
        Dynamics<bool> combined = new Dynamics<bool>(new DynamicsApplyParameter(next, dynamics));
        result = Cell<bool>.Create(Boxed<Dynamics<bool>>.Scalar(combined));
        return new Simulation<Cell<bool>>(new DynamicsRunAlt(result));
      }

      case 4:
      {
        Cell<bool>.BlockCase blockCase = (Cell<bool>.BlockCase)condition;
        Block<TransactMap, bool> block = ArrayOps.GetScalar<Block<TransactMap, bool>>(blockCase.xy);
        Block<TransactMap, bool> combined = new Block<TransactMap, bool>(new BlockBindAlt(next, block));
        result = Cell<bool>.Create(Boxed<Block<TransactMap, bool>>.Scalar(combined));
        return new Simulation<Cell<bool>>(new BlockRunAlt(result));
      }

      case 5:
      {
        Cell<bool>.EventiveCase eventiveCase = (Cell<bool>.EventiveCase)condition;
        FSharpFunc<TransactMap, Eventive<bool>> eventive = ArrayOps.GetScalar<FSharpFunc<TransactMap, Eventive<bool>>>(eventiveCase.xz);
        FSharpFunc<TransactMap, Eventive<bool>> combined = new EventiveBindAlt(next, eventive);
        result = Cell<bool>.Create(Boxed<FSharpFunc<TransactMap, Eventive<bool>>>.Scalar(combined));
        return new Simulation<Cell<bool>>(new ConstantOutcome2(result));
      }

      case 6:
      {
        Cell<bool>.EventivePairArgCase pairCase = (Cell<bool>.EventivePairArgCase)condition;
        FSharpFunc<TransactPair, Eventive<bool>> eventive = ArrayOps.GetScalar<FSharpFunc<TransactPair, Eventive<bool>>>(pairCase.ya);
        FSharpFunc<TransactPair, Eventive<bool>> combined = new TupleEventBindAlt(next, eventive);
        result = Cell<bool>.Create(Boxed<FSharpFunc<TransactPair, Eventive<bool>>>.Scalar(combined));
        return new Simulation<Cell<bool>>(new ConstantBoolResult(result));
      }

      default:
      {
        Cell<bool>.ConstantCase constantCase = (Cell<bool>.ConstantCase)condition;

        // True settles the result without consulting next; only false falls through to next.
        if (ArrayOps.GetScalar<bool>(constantCase.xu))
        {
          result = Cell<bool>.Create(Boxed<bool>.Scalar(true));
          return new Simulation<Cell<bool>>(new ReturnTrueRun(result));
        }

        return next;
      }
    }
  }

  /// <summary>
  /// Converts first into a kind chosen by both tags; second contributes only its Tag, and its value
  /// is never read. Tags 0 to 3 outrank tags 4 to 6. Within 0 to 3 the higher tag wins, and within
  /// 4 to 6 the lower tag wins. Example: first block (4) with second parameter (1) gives
  /// ToParameter(first), and first eventive (5) with second block (4) gives ToBlock(first).
  /// </summary>
  [CompilationArgumentCounts(new int[] { 1, 1 })]
  internal static Cell<T> Apply<T, TOther>(Cell<T> first, Cell<TOther> second)
  {
    switch (first.Tag)
    {
      case 0:
        switch (second.Tag)
        {
          case 0:
          case 4:
          case 5:
          case 6:
            return Cell<T>.Create(ToConstant<T>(first));
          case 1:
            return Cell<T>.Create(ToParameter<T>(first));
          case 2:
            return Cell<T>.Create(ToSimulation<T>(first));
        }
        break;

      case 1:
        switch (second.Tag)
        {
          case 0:
          case 1:
          case 4:
          case 5:
          case 6:
            return Cell<T>.Create(ToParameter<T>(first));
          case 2:
            return Cell<T>.Create(ToSimulation<T>(first));
        }
        break;

      case 2:
        switch (second.Tag)
        {
          case 0:
          case 1:
          case 2:
          case 4:
          case 5:
          case 6:
            return Cell<T>.Create(ToSimulation<T>(first));
        }
        break;

      case 4:
        switch (second.Tag)
        {
          case 0:
            return Cell<T>.Create(ToConstant<T>(first));
          case 1:
            return Cell<T>.Create(ToParameter<T>(first));
          case 2:
            return Cell<T>.Create(ToSimulation<T>(first));
          case 4:
          case 5:
          case 6:
            return Cell<T>.Create(ToBlock<T>(first));
        }
        break;

      case 5:
        switch (second.Tag)
        {
          case 0:
            return Cell<T>.Create(ToConstant<T>(first));
          case 1:
            return Cell<T>.Create(ToParameter<T>(first));
          case 2:
            return Cell<T>.Create(ToSimulation<T>(first));
          case 4:
            return Cell<T>.Create(ToBlock<T>(first));
          case 5:
          case 6:
            return Cell<T>.Create(ToExpression<T>(first));
        }
        break;

      case 6:
        switch (second.Tag)
        {
          case 0:
            return Cell<T>.Create(ToConstant<T>(first));
          case 1:
            return Cell<T>.Create(ToParameter<T>(first));
          case 2:
            return Cell<T>.Create(ToSimulation<T>(first));
          case 4:
            return Cell<T>.Create(ToBlock<T>(first));
          case 5:
            return Cell<T>.Create(ToExpression<T>(first));
          case 6:
            return Cell<T>.Create(ToExpressionPair<T>(first));
        }
        break;
    }

    // Reached whenever either tag is 3, since tag 3 matches no case for first and hits break for
    // second, so dynamics outranks every other kind. Any tag not listed above also ends here.
    return Cell<T>.Create(ToDynamics<T>(first));
  }

  /// <summary>
  /// Selects elements of source by index cells after bringing all of them to one shared kind. The
  /// fold over indices only decides that kind: the folded cell is read just for its Tag, and every
  /// conversion below starts again from the original source. With an empty array the kind is
  /// source's own, and each ConvertAll yields an empty array.
  /// </summary>
  [CompilationArgumentCounts(new int[] { 1, 1 })]
  public static Cell<T> ApplyAll<T>(Cell<T> source, Cell<int>[] indices)
  {
    // Adapt lets Invoke take both arguments in one call, so the loop does not go through the
    // curried form step by step.
    OptimizedClosures.FSharpFunc<Cell<T>, Cell<int>, Cell<T>> step = OptimizedClosures.FSharpFunc<Cell<T>, Cell<int>, Cell<T>>.Adapt(ApplyStep<T>.Instance);
    // A null array throws ArgumentNullException named "array" before any fold step runs; the Adapt
    // call above does not touch indices.
    if (indices == null)
      throw new System.ArgumentNullException("array");
    Cell<T> combined = source;

    // A left fold in array order starting from source, so for indices [a, b] the result is
    // step(step(source, a), b).
    for (int i = 0; i < indices.Length; i = i + 1)
      combined = step.Invoke(combined, indices[i]);

    switch (combined.Tag)
    {
      case 1:
      {
        Boxed<Parameter<T>> array = ToParameter<T>(source);
        // Each index is converted to the same kind as source, in array order, so the array
        // operation receives items of one kind matching the source.
        Parameter<int>[] items = System.Array.ConvertAll(indices, index => ArrayOps.GetScalar<Parameter<int>>(ToParameter<int>(index)));
        return Cell<T>.Create(ArrayOps.ParameterFromArray<T>(array, items));
      }

      case 2:
      {
        Boxed<Simulation<T>> array = ToSimulation<T>(source);
        Simulation<int>[] items = System.Array.ConvertAll(indices, index => ArrayOps.GetScalar<Simulation<int>>(ToSimulation<int>(index)));
        return Cell<T>.Create(ArrayOps.SimulationFromArray<T>(array, items));
      }

      case 3:
      {
        Boxed<Dynamics<T>> array = ToDynamics<T>(source);
        Dynamics<int>[] items = System.Array.ConvertAll(indices, index => ArrayOps.GetScalar<Dynamics<int>>(ToDynamics<int>(index)));
        return Cell<T>.Create(ArrayOps.DynamicsFromArray<T>(array, items));
      }

      case 4:
      {
        Boxed<Block<TransactMap, T>> array = ToBlock<T>(source);
        Block<TransactMap, int>[] items = System.Array.ConvertAll(indices, index => ArrayOps.GetScalar<Block<TransactMap, int>>(ToBlock<int>(index)));
        return Cell<T>.Create(ArrayOps.BlockFromArray<TransactMap, T>(array, items));
      }

      case 5:
      {
        Boxed<FSharpFunc<TransactMap, Eventive<T>>> array = ToExpression<T>(source);
        FSharpFunc<TransactMap, Eventive<int>>[] items = System.Array.ConvertAll(indices, index => ArrayOps.GetScalar<FSharpFunc<TransactMap, Eventive<int>>>(ToExpression<int>(index)));
        return Cell<T>.Create(ArrayOps.EventiveFromArray<T>(array, items));
      }

      case 6:
      {
        Boxed<FSharpFunc<TransactPair, Eventive<T>>> array = ToExpressionPair<T>(source);
        FSharpFunc<TransactPair, Eventive<int>>[] items = System.Array.ConvertAll(indices, index => ArrayOps.GetScalar<FSharpFunc<TransactPair, Eventive<int>>>(ToExpressionPair<int>(index)));
        // Tags 5 and 6 both call EventiveFromArray and differ only in argument types, TransactMap
        // here versus TransactPair here.
        return Cell<T>.Create(ArrayOps.EventiveFromArray<T>(array, items));
      }

      // Tag 0 and any unlisted tag take the constant path. Source and indices become plain values,
      // and the elements are picked directly by integer index.
      default:
      {
        Boxed<T> array = ToConstant<T>(source);
        int[] items = System.Array.ConvertAll(indices, index => ArrayOps.GetScalar<int>(ToConstant<int>(index)));
        return Cell<T>.Create(ArrayOps.GetElements<T>(array, items));
      }
    }
  }
}
