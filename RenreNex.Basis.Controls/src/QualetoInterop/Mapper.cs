/*
 * Converts between the two cases of HoldingTimeExpr, action steps and continuation steps, and
 * turns their boxed Simulation<unit> payloads into runnable simulations. Most public members test
 * IsContinuationStep, cast to the matching case, and pass its payload to an ArrayOps helper,
 * wrapping integer results with Cell<int>.FromBlock. The extractors and converters throw
 * NumericException when given the wrong case. BuildArrayAction reduces an array with
 * CombineActions to check that all elements share one case before it combines their payloads.
 * TryGetResultSimulation wraps a continuation payload in a Simulation whose run function is one of
 * the nested closure classes, each of which is a stateless singleton or holds one value set by its
 * constructor.
 */
#pragma warning disable 1591

namespace QualetoInterop
{
  [global::Microsoft.FSharp.Core.RequireQualifiedAccess]
  [global::Microsoft.FSharp.Core.CompilationRepresentation(global::Microsoft.FSharp.Core.CompilationRepresentationFlags.ModuleSuffix)]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static partial class Mapper
  {
    /// <summary>
    /// Returns the payload of an action step and throws NumericException for a continuation step.
    /// BuildArrayAction uses this as a converter only after it has checked that every element is an
    /// action step.
    /// </summary>
    public static global::QualetoInterop.Boxed<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>> GetActionDefinition(global::QualetoInterop.HoldingTimeExpr x)
    {
      if (x.IsContinuationStep) throw new global::QualetoInterop.NumericException("Expected the action definition.");
      return ((global::QualetoInterop.HoldingTimeExpr.ActionStep) x).action;
    }

    /// <summary>
    /// Counterpart of GetActionDefinition for continuation steps: it returns the continuation
    /// payload and throws NumericException for an action step.
    /// </summary>
    public static global::QualetoInterop.Boxed<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>> GetDoActionApplication(
      global::QualetoInterop.HoldingTimeExpr x)
    {
      if (!x.IsContinuationStep) throw new global::QualetoInterop.NumericException("Expected the do-action application.");
      return ((global::QualetoInterop.HoldingTimeExpr.ContinuationStep) x).continuation;
    }

    /// <summary>
    /// Serves as the Reduce folder in BuildArrayAction. When both arguments are the same case it
    /// keeps the left one, so reducing [a, b, c] of one case yields a. Any mix of cases throws
    /// NumericException at the first mismatched pair. The payloads themselves are neither compared
    /// nor merged here.
    /// </summary>
    internal static global::QualetoInterop.HoldingTimeExpr CombineActions(global::QualetoInterop.HoldingTimeExpr x, global::QualetoInterop.HoldingTimeExpr y)
    {
      if (x.IsContinuationStep && y.IsContinuationStep || !x.IsContinuationStep && !y.IsContinuationStep)
        return x;
      throw new global::QualetoInterop.NumericException("Cannot combine values of different types.");
    }

    /// <summary>
    /// Applies ArrayOps.GetElement with index y to the payload and rewraps the result in the same
    /// case, so an action step stays an action step and a continuation stays a continuation.
    /// CombineIndexed calls this repeatedly to walk through several indices.
    /// </summary>
    public static global::QualetoInterop.HoldingTimeExpr ApplyIntToAction(global::QualetoInterop.HoldingTimeExpr x, int y)
    {
      if (x.IsContinuationStep)
        return global::QualetoInterop.HoldingTimeExpr.MakeContinuation(global::QualetoInterop.ArrayOps.GetElement(((global::QualetoInterop.HoldingTimeExpr.ContinuationStep) x).continuation, y));
      return global::QualetoInterop.HoldingTimeExpr.MakeAction(global::QualetoInterop.ArrayOps.GetElement(((global::QualetoInterop.HoldingTimeExpr.ActionStep) x).action, y));
    }

    /// <summary>
    /// Passes the payload of either case to ArrayOps.GetStartIndices and wraps the result with
    /// Cell&lt;int&gt;.FromBlock. This method and the next five share the same case test and differ
    /// only in which ArrayOps call they make.
    /// </summary>
    public static global::QualetoInterop.Cell<int> ToIntResult(global::QualetoInterop.HoldingTimeExpr x)
    {
      if (x.IsContinuationStep)
        return global::QualetoInterop.Cell<int>.FromBlock(global::QualetoInterop.ArrayOps.GetStartIndices(((global::QualetoInterop.HoldingTimeExpr.ContinuationStep) x).continuation));
      return global::QualetoInterop.Cell<int>.FromBlock(global::QualetoInterop.ArrayOps.GetStartIndices(((global::QualetoInterop.HoldingTimeExpr.ActionStep) x).action));
    }

    /// <summary>
    /// Same as ToIntResult, but asks GetStartIndexAt for the single entry at y.
    /// </summary>
    public static global::QualetoInterop.Cell<int> ApplyIntToIntResult(global::QualetoInterop.HoldingTimeExpr x, int y)
    {
      if (x.IsContinuationStep)
        return global::QualetoInterop.Cell<int>.FromBlock(global::QualetoInterop.ArrayOps.GetStartIndexAt(((global::QualetoInterop.HoldingTimeExpr.ContinuationStep) x).continuation, y));
      return global::QualetoInterop.Cell<int>.FromBlock(global::QualetoInterop.ArrayOps.GetStartIndexAt(((global::QualetoInterop.HoldingTimeExpr.ActionStep) x).action, y));
    }

    /// <summary>
    /// Uses ArrayOps.GetEndIndices and wraps the result the same way as ToIntResult.
    /// </summary>
    public static global::QualetoInterop.Cell<int> ToArray1Result(global::QualetoInterop.HoldingTimeExpr x)
    {
      if (x.IsContinuationStep)
        return global::QualetoInterop.Cell<int>.FromBlock(global::QualetoInterop.ArrayOps.GetEndIndices(((global::QualetoInterop.HoldingTimeExpr.ContinuationStep) x).continuation));
      return global::QualetoInterop.Cell<int>.FromBlock(global::QualetoInterop.ArrayOps.GetEndIndices(((global::QualetoInterop.HoldingTimeExpr.ActionStep) x).action));
    }

    /// <summary>
    /// Uses ArrayOps.GetEndIndexAt for entry y and wraps the result with FromBlock.
    /// </summary>
    public static global::QualetoInterop.Cell<int> ApplyIntToResult2(global::QualetoInterop.HoldingTimeExpr x, int y)
    {
      if (x.IsContinuationStep)
        return global::QualetoInterop.Cell<int>.FromBlock(global::QualetoInterop.ArrayOps.GetEndIndexAt(((global::QualetoInterop.HoldingTimeExpr.ContinuationStep) x).continuation, y));
      return global::QualetoInterop.Cell<int>.FromBlock(global::QualetoInterop.ArrayOps.GetEndIndexAt(((global::QualetoInterop.HoldingTimeExpr.ActionStep) x).action, y));
    }

    /// <summary>
    /// Returns the wrapped result of ArrayOps.GetLowerBounds for the payload of either case.
    /// </summary>
    public static global::QualetoInterop.Cell<int> GetActionCount(global::QualetoInterop.HoldingTimeExpr x)
    {
      if (x.IsContinuationStep)
        return global::QualetoInterop.Cell<int>.FromBlock(global::QualetoInterop.ArrayOps.GetLowerBounds(((global::QualetoInterop.HoldingTimeExpr.ContinuationStep) x).continuation));
      return global::QualetoInterop.Cell<int>.FromBlock(global::QualetoInterop.ArrayOps.GetLowerBounds(((global::QualetoInterop.HoldingTimeExpr.ActionStep) x).action));
    }

    /// <summary>
    /// Uses ArrayOps.GetLowerBoundAt for entry y and wraps the result with FromBlock.
    /// </summary>
    public static global::QualetoInterop.Cell<int> ApplyIntToArray1Result(global::QualetoInterop.HoldingTimeExpr x, int y)
    {
      if (x.IsContinuationStep)
        return global::QualetoInterop.Cell<int>.FromBlock(global::QualetoInterop.ArrayOps.GetLowerBoundAt(((global::QualetoInterop.HoldingTimeExpr.ContinuationStep) x).continuation, y));
      return global::QualetoInterop.Cell<int>.FromBlock(global::QualetoInterop.ArrayOps.GetLowerBoundAt(((global::QualetoInterop.HoldingTimeExpr.ActionStep) x).action, y));
    }

    /// <summary>
    /// Returns the plain int from ArrayOps.GetCount, without a Cell wrapper, for either case.
    /// </summary>
    public static int GetElementCount(global::QualetoInterop.HoldingTimeExpr x)
    {
      if (x.IsContinuationStep)
        return global::QualetoInterop.ArrayOps.GetCount(((global::QualetoInterop.HoldingTimeExpr.ContinuationStep) x).continuation);
      return global::QualetoInterop.ArrayOps.GetCount(((global::QualetoInterop.HoldingTimeExpr.ActionStep) x).action);
    }

    /// <summary>
    /// Returns None (null in the F# option representation) for an action step. For a continuation
    /// step it delegates to TryGetResultSimulation, which depends on this check because it casts
    /// straight to ContinuationStep.
    /// </summary>
    public static global::Microsoft.FSharp.Core.FSharpOption<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>>
      TryGetActionNode(global::QualetoInterop.HoldingTimeExpr x)
    {
      if (!x.IsContinuationStep)
        return null;
      return global::QualetoInterop.Mapper.TryGetResultSimulation(x, null);
    }

    /// <summary>
    /// Relabels an action step as a continuation step that carries the same payload reference.
    /// Calling it on a continuation throws NumericException.
    /// </summary>
    public static global::QualetoInterop.HoldingTimeExpr ToDoActionExpression(global::QualetoInterop.HoldingTimeExpr x)
    {
      if (!x.IsContinuationStep) return global::QualetoInterop.HoldingTimeExpr.MakeContinuation(((global::QualetoInterop.HoldingTimeExpr.ActionStep) x).action);
      throw new global::QualetoInterop.NumericException("This is already a do-action expression, while expected the action definition.");
    }

    /// <summary>
    /// Maps SimulationModule.Memo over the simulations in an action step's payload, using
    /// ArrayOps.MapArray with MemoFn, and keeps the result an action step. Continuation steps are
    /// rejected with NumericException.
    /// </summary>
    public static global::QualetoInterop.HoldingTimeExpr MemoizeAction(global::QualetoInterop.HoldingTimeExpr x)
    {
      if (!x.IsContinuationStep)
        return global::QualetoInterop.HoldingTimeExpr.MakeAction(global::QualetoInterop.ArrayOps.MapArray(MemoFn.Instance, ((global::QualetoInterop.HoldingTimeExpr.ActionStep) x).action));
      throw new global::QualetoInterop.NumericException("Expected the action definition.");
    }

    /// <summary>
    /// Combines the array y into one expression of the case its elements share and passes x through
    /// to ArrayOps.CombineAll. The reduce with CombineActions runs first, so a mixed array fails
    /// with NumericException before any payload is converted. For example, two action steps with
    /// payloads a1 and a2 give MakeAction(CombineAll(x, [a1, a2])).
    /// </summary>
    internal static global::QualetoInterop.HoldingTimeExpr BuildArrayAction(
      int x,
      global::QualetoInterop.HoldingTimeExpr[] y,
      global::Microsoft.FSharp.Core.Unit z)
    {
      // Adapt gives Reduce a closure it can call with both arguments at once.
      global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::QualetoInterop.HoldingTimeExpr, global::QualetoInterop.HoldingTimeExpr, global::QualetoInterop.HoldingTimeExpr> combine = global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::QualetoInterop.HoldingTimeExpr, global::QualetoInterop.HoldingTimeExpr, global::QualetoInterop.HoldingTimeExpr>.Adapt(CombineActionFn.Instance);
      // ArrayModule.Reduce throws ArgumentException for an empty y, so at least one expression is
      // required. The reduced value is only used to read which case all the elements share.
      global::QualetoInterop.HoldingTimeExpr combined = global::Microsoft.FSharp.Collections.ArrayModule.Reduce<global::QualetoInterop.HoldingTimeExpr>(combine, y);
      // Every element is an action step here, so GetActionDefinition cannot throw during the
      // conversion.
      if (!combined.IsContinuationStep)
        return global::QualetoInterop.HoldingTimeExpr.MakeAction(global::QualetoInterop.ArrayOps.CombineAll(x, global::System.Array.ConvertAll<global::QualetoInterop.HoldingTimeExpr, global::QualetoInterop.Boxed<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>>>(y, global::QualetoInterop.Mapper.GetActionDefinition)));
      // Every element is a continuation step here, so GetDoActionApplication is the matching
      // extractor.
      return global::QualetoInterop.HoldingTimeExpr.MakeContinuation(global::QualetoInterop.ArrayOps.CombineAll(x, global::System.Array.ConvertAll<global::QualetoInterop.HoldingTimeExpr, global::QualetoInterop.Boxed<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>>>(y, global::QualetoInterop.Mapper.GetDoActionApplication)));
    }

    /// <summary>
    /// Applies ApplyIntToAction to z for each index in x, in order, from position y to the end.
    /// With x = [2, 0] and y = 0 the result is ApplyIntToAction(ApplyIntToAction(z, 2), 0), and y =
    /// x.Length returns z unchanged. y must lie between 0 and x.Length, because the loop stops only
    /// when y equals x.Length.
    /// </summary>
    internal static global::QualetoInterop.HoldingTimeExpr CombineIndexed(int[] x, int y, global::QualetoInterop.HoldingTimeExpr z)
    {
      while (y != x.Length)
      {
        z = global::QualetoInterop.Mapper.ApplyIntToAction(z, x[y]);
        y = y + 1;
      }
      return z;
    }

    /// <summary>
    /// Builds a new Simulation around the shared EmptyRunFn, which returns unit without touching
    /// the Run. RunThenEmptyFn calls this after running its own simulation.
    /// </summary>
    internal static global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>
      EmptySimulation(global::Microsoft.FSharp.Core.Unit x)
    {
      return new global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>(EmptyRunFn.Instance);
    }

    /// <summary>
    /// Same shape as EmptySimulation but wraps IdleRunFn. It is the trailing step of
    /// RunThenSecondFn.
    /// </summary>
    internal static global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>
      NoopSimulation(global::Microsoft.FSharp.Core.Unit x)
    {
      return new global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>(IdleRunFn.Instance);
    }

    /// <summary>
    /// Wraps ResetRunFn, which also only returns unit. RunThenThirdFn ends with it.
    /// </summary>
    internal static global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>
      PassiveSimulation(global::Microsoft.FSharp.Core.Unit x)
    {
      return new global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>(ResetRunFn.Instance);
    }

    /// <summary>
    /// Wraps NoopRunFn. RunThenFourthFn ends with it.
    /// </summary>
    internal static global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>
      ClearSimulation(global::Microsoft.FSharp.Core.Unit x)
    {
      return new global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>(NoopRunFn.Instance);
    }

    /// <summary>
    /// Wraps ClearRunFn. RunThenFifthFn ends with it.
    /// </summary>
    internal static global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>
      ReleaseSimulation(global::Microsoft.FSharp.Core.Unit x)
    {
      return new global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>(ClearRunFn.Instance);
    }

    /// <summary>
    /// Turns a continuation step's payload into a simulation. Each ArrayN case becomes a new
    /// Simulation whose run function sequences the stored array when invoked, and any other payload
    /// is treated as ScalarCase and returned as is. The y argument only carries unit. An action
    /// step fails the first cast with InvalidCastException, which is why TryGetActionNode checks
    /// the case first.
    /// </summary>
    internal static global::Microsoft.FSharp.Core.FSharpOption<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>>
      TryGetResultSimulation(global::QualetoInterop.HoldingTimeExpr x, global::Microsoft.FSharp.Core.Unit y)
    {
      global::QualetoInterop.Boxed<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>> continuation = ((global::QualetoInterop.HoldingTimeExpr.ContinuationStep) x).continuation;
      switch (continuation)
      {
        case global::QualetoInterop.Boxed<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>>.Array1Case array1:
          global::Simulation.Qualeto.Results.Array1<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>> array1Value = array1.array1Value;
          // The array is captured here, not evaluated; SequenceSimulations runs only when the
          // returned simulation is invoked.
          return global::Microsoft.FSharp.Core.FSharpOption<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>>.Some(new global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>(new Mapper.Array1RunFn(array1Value)));
        case global::QualetoInterop.Boxed<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>>.Array2Case array2:
          global::Simulation.Qualeto.Results.Array2<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>> array2Value = array2.array2Value;
          return global::Microsoft.FSharp.Core.FSharpOption<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>>.Some(new global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>(new Mapper.Array2RunFn(array2Value)));
        case global::QualetoInterop.Boxed<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>>.Array3Case array3:
          global::Simulation.Qualeto.Results.Array3<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>> array3Value = array3.array3Value;
          return global::Microsoft.FSharp.Core.FSharpOption<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>>.Some(new global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>(new Mapper.Array3RunFn(array3Value)));
        case global::QualetoInterop.Boxed<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>>.Array4Case array4:
          global::Simulation.Qualeto.Results.Array4<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>> array4Value = array4.array4Value;
          return global::Microsoft.FSharp.Core.FSharpOption<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>>.Some(new global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>(new Mapper.Array4RunFn(array4Value)));
        case global::QualetoInterop.Boxed<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>>.Array5Case array5:
          global::Simulation.Qualeto.Results.Array5<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>> array5Value = array5.array5Value;
          return global::Microsoft.FSharp.Core.FSharpOption<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>>.Some(new global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>(new Mapper.Array5RunFn(array5Value)));
        // Every case not matched above is cast to ScalarCase, so a payload of any other case
        // throws InvalidCastException here. Every branch of this switch returns Some.
        default:
          return global::Microsoft.FSharp.Core.FSharpOption<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>>.Some(((global::QualetoInterop.Boxed<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>>.ScalarCase) continuation).scalarValue);
      }
    }

    /// <summary>
    /// Two-argument closure that forwards to CombineActions. It holds no state, so the one shared
    /// Instance serves every reduce.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CombineActionFn : 
      global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::QualetoInterop.HoldingTimeExpr, global::QualetoInterop.HoldingTimeExpr, global::QualetoInterop.HoldingTimeExpr>
    {
      /// <summary>
      /// Marked so the debugger treats the constructor as non-user code and steps over it.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CombineActionFn()
      {
      }

      public override global::QualetoInterop.HoldingTimeExpr Invoke(global::QualetoInterop.HoldingTimeExpr x, global::QualetoInterop.HoldingTimeExpr y)
      {
        return global::QualetoInterop.Mapper.CombineActions(x, y);
      }

      internal static readonly Mapper.CombineActionFn Instance = new Mapper.CombineActionFn();
    }

    /// <summary>
    /// Run function that TryGetResultSimulation builds for Array1 payloads. Each invocation passes
    /// the stored array to SequenceSimulations and runs the result with the same Run, so nothing is
    /// cached between runs.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Array1RunFn : 
      global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::Microsoft.FSharp.Core.Unit>
    {
      /// <summary>
      /// Set once by the constructor; nothing in this class changes it afterwards.
      /// </summary>
      public global::Simulation.Qualeto.Results.Array1<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>> Array1Source;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Array1RunFn(global::Simulation.Qualeto.Results.Array1<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>> x)
      {
        this.Array1Source = x;
      }

      public override global::Microsoft.FSharp.Core.Unit Invoke(
        global::Simulation.Qualeto.Run x)
      {
        return global::QualetoInterop.Mapper.SequenceSimulations(this.Array1Source, null).Invoke.Invoke(x);
      }
    }

    /// <summary>
    /// Stateless run function that ignores the Run and returns unit (null). EmptySimulation wraps
    /// its single Instance.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EmptyRunFn : 
      global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::Microsoft.FSharp.Core.Unit>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EmptyRunFn()
      {
      }

      public override global::Microsoft.FSharp.Core.Unit Invoke(
        global::Simulation.Qualeto.Run x)
      {
        return null;
      }

      internal static readonly Mapper.EmptyRunFn Instance = new Mapper.EmptyRunFn();
    }

    /// <summary>
    /// Runs FirstAction with the given Run and discards its result, then runs EmptySimulation with
    /// the same Run and returns that unit. The first simulation's effects therefore always come
    /// before the trailing step.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RunThenEmptyFn : 
      global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::Microsoft.FSharp.Core.Unit>
    {
      public global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit> FirstAction;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal RunThenEmptyFn(global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit> x)
      {
        this.FirstAction = x;
      }

      public override global::Microsoft.FSharp.Core.Unit Invoke(
        global::Simulation.Qualeto.Run x)
      {
        // The result is dropped here; only the effects of running it against x carry forward.
        this.FirstAction.Invoke.Invoke(x);
        return global::QualetoInterop.Mapper.EmptySimulation(null).Invoke.Invoke(x);
      }
    }

    /// <summary>
    /// Array2 counterpart of Array1RunFn: it sequences the stored array anew on every invocation.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Array2RunFn : 
      global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::Microsoft.FSharp.Core.Unit>
    {
      public global::Simulation.Qualeto.Results.Array2<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>> Array2Source;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Array2RunFn(global::Simulation.Qualeto.Results.Array2<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>> x)
      {
        this.Array2Source = x;
      }

      public override global::Microsoft.FSharp.Core.Unit Invoke(
        global::Simulation.Qualeto.Run x)
      {
        return global::QualetoInterop.Mapper.SequenceSimulations(this.Array2Source, null).Invoke.Invoke(x);
      }
    }

    /// <summary>
    /// Another stateless run function that returns unit; NoopSimulation wraps its Instance.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IdleRunFn : 
      global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::Microsoft.FSharp.Core.Unit>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IdleRunFn()
      {
      }

      public override global::Microsoft.FSharp.Core.Unit Invoke(
        global::Simulation.Qualeto.Run x)
      {
        return null;
      }

      internal static readonly Mapper.IdleRunFn Instance = new Mapper.IdleRunFn();
    }

    /// <summary>
    /// Runs FirstSimulation with the given Run and then NoopSimulation with the same Run, returning
    /// the unit from the second.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RunThenSecondFn : 
      global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::Microsoft.FSharp.Core.Unit>
    {
      public global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit> FirstSimulation;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal RunThenSecondFn(global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit> x)
      {
        this.FirstSimulation = x;
      }

      public override global::Microsoft.FSharp.Core.Unit Invoke(
        global::Simulation.Qualeto.Run x)
      {
        this.FirstSimulation.Invoke.Invoke(x);
        return global::QualetoInterop.Mapper.NoopSimulation(null).Invoke.Invoke(x);
      }
    }

    /// <summary>
    /// Array3 counterpart of Array1RunFn, which rebuilds the sequenced simulation on each run.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Array3RunFn : 
      global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::Microsoft.FSharp.Core.Unit>
    {
      public global::Simulation.Qualeto.Results.Array3<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>> Array3Source;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Array3RunFn(global::Simulation.Qualeto.Results.Array3<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>> x)
      {
        this.Array3Source = x;
      }

      public override global::Microsoft.FSharp.Core.Unit Invoke(
        global::Simulation.Qualeto.Run x)
      {
        return global::QualetoInterop.Mapper.SequenceSimulations(this.Array3Source, null).Invoke.Invoke(x);
      }
    }

    /// <summary>
    /// Stateless run function that returns unit; PassiveSimulation wraps its Instance.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ResetRunFn : 
      global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::Microsoft.FSharp.Core.Unit>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ResetRunFn()
      {
      }

      public override global::Microsoft.FSharp.Core.Unit Invoke(
        global::Simulation.Qualeto.Run x)
      {
        return null;
      }

      internal static readonly Mapper.ResetRunFn Instance = new Mapper.ResetRunFn();
    }

    /// <summary>
    /// Runs SecondSimulation with the given Run and then PassiveSimulation, keeping that order on
    /// the same Run.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RunThenThirdFn : 
      global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::Microsoft.FSharp.Core.Unit>
    {
      public global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit> SecondSimulation;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal RunThenThirdFn(global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit> x)
      {
        this.SecondSimulation = x;
      }

      public override global::Microsoft.FSharp.Core.Unit Invoke(
        global::Simulation.Qualeto.Run x)
      {
        this.SecondSimulation.Invoke.Invoke(x);
        return global::QualetoInterop.Mapper.PassiveSimulation(null).Invoke.Invoke(x);
      }
    }

    /// <summary>
    /// Array4 counterpart of Array1RunFn, which passes its stored array to SequenceSimulations each
    /// time it runs.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Array4RunFn : 
      global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::Microsoft.FSharp.Core.Unit>
    {
      public global::Simulation.Qualeto.Results.Array4<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>> Array4Source;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Array4RunFn(global::Simulation.Qualeto.Results.Array4<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>> x)
      {
        this.Array4Source = x;
      }

      public override global::Microsoft.FSharp.Core.Unit Invoke(
        global::Simulation.Qualeto.Run x)
      {
        return global::QualetoInterop.Mapper.SequenceSimulations(this.Array4Source, null).Invoke.Invoke(x);
      }
    }

    /// <summary>
    /// Stateless run function that returns unit; ClearSimulation wraps its Instance.
    /// </summary>
    [global::System.Serializable]
    internal sealed class NoopRunFn : 
      global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::Microsoft.FSharp.Core.Unit>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal NoopRunFn()
      {
      }

      public override global::Microsoft.FSharp.Core.Unit Invoke(
        global::Simulation.Qualeto.Run x)
      {
        return null;
      }

      internal static readonly Mapper.NoopRunFn Instance = new Mapper.NoopRunFn();
    }

    /// <summary>
    /// Runs ThirdSimulation with the given Run and then ClearSimulation, returning the unit from
    /// the second.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RunThenFourthFn : 
      global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::Microsoft.FSharp.Core.Unit>
    {
      public global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit> ThirdSimulation;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal RunThenFourthFn(global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit> x)
      {
        this.ThirdSimulation = x;
      }

      public override global::Microsoft.FSharp.Core.Unit Invoke(
        global::Simulation.Qualeto.Run x)
      {
        this.ThirdSimulation.Invoke.Invoke(x);
        return global::QualetoInterop.Mapper.ClearSimulation(null).Invoke.Invoke(x);
      }
    }

    /// <summary>
    /// Array5 counterpart of Array1RunFn, which sequences the stored array on each invocation.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Array5RunFn : 
      global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::Microsoft.FSharp.Core.Unit>
    {
      public global::Simulation.Qualeto.Results.Array5<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>> Array5Source;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Array5RunFn(global::Simulation.Qualeto.Results.Array5<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>> x)
      {
        this.Array5Source = x;
      }

      public override global::Microsoft.FSharp.Core.Unit Invoke(
        global::Simulation.Qualeto.Run x)
      {
        return global::QualetoInterop.Mapper.SequenceSimulations(this.Array5Source, null).Invoke.Invoke(x);
      }
    }

    /// <summary>
    /// Stateless run function that returns unit; ReleaseSimulation wraps its Instance.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ClearRunFn : 
      global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::Microsoft.FSharp.Core.Unit>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ClearRunFn()
      {
      }

      public override global::Microsoft.FSharp.Core.Unit Invoke(
        global::Simulation.Qualeto.Run x)
      {
        return null;
      }

      internal static readonly Mapper.ClearRunFn Instance = new Mapper.ClearRunFn();
    }

    /// <summary>
    /// Runs FourthSimulation with the given Run and then ReleaseSimulation on the same Run, in that
    /// order.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RunThenFifthFn : 
      global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Run, global::Microsoft.FSharp.Core.Unit>
    {
      public global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit> FourthSimulation;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal RunThenFifthFn(global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit> x)
      {
        this.FourthSimulation = x;
      }

      public override global::Microsoft.FSharp.Core.Unit Invoke(
        global::Simulation.Qualeto.Run x)
      {
        this.FourthSimulation.Invoke.Invoke(x);
        return global::QualetoInterop.Mapper.ReleaseSimulation(null).Invoke.Invoke(x);
      }
    }

    /// <summary>
    /// Stateless one-argument closure that MemoizeAction hands to ArrayOps.MapArray, so it is
    /// applied to each simulation in the payload.
    /// </summary>
    [global::System.Serializable]
    internal sealed class MemoFn : 
      global::Microsoft.FSharp.Core.FSharpFunc<global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>, global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal MemoFn()
      {
      }

      public override global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit>
        Invoke(global::Simulation.Qualeto.Simulation<global::Microsoft.FSharp.Core.Unit> x)
      {
        // Delegates to SimulationModule.Memo for the single simulation it receives.
        return global::Simulation.Qualeto.SimulationModule.Memo<global::Microsoft.FSharp.Core.Unit>(x);
      }

      internal static readonly Mapper.MemoFn Instance = new Mapper.MemoFn();
    }
  }
}
