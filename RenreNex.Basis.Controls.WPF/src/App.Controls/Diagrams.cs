/*
 * Supplies a process-wide Settings instance, a layer-based z-index rule, an ordering for Shape2
 * values, and function objects that turn render callbacks and hooks into functions from a Canvas
 * to an IDisposable. Settings is built once in the static constructor of Internals and handed out
 * through Shared.Default, so every reader gets the same object. Compare and CompareWithComparer
 * order shapes by kind first and then, for Coordinate values, by di and then dj. PairFunc runs two
 * hooks on the same canvas and combines their disposables so that one Dispose releases both.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

namespace App.Controls {
  [global::Microsoft.FSharp.Core.AutoOpen]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static class Shared {
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    public static Settings Default {
      get { return Internals.Instance; }
    }
  }

  [global::Microsoft.FSharp.Core.RequireQualifiedAccess]
  [global::Microsoft.FSharp.Core.CompilationRepresentation(global::Microsoft.FSharp.Core.CompilationRepresentationFlags.ModuleSuffix)]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static class ZOrder {
    /// <summary>
    /// Gives each layer a block of ten z-index values: the base is 10 * layer and info.xu adds an
    /// offset of 0 to 7, so every sub-level stays below the next layer's base. Example: layer 3
    /// with xu 5 gives 35, and layer 4 with xu 0 gives 40.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
    [global::Microsoft.FSharp.Core.CompilationSourceName("zIndex")]
    public static int ZIndex(int layer, LayerInfo info) {
      switch (info.xu) {
        case 0: return 10 * layer;
        case 1: return 10 * layer + 1;
        case 2: return 10 * layer + 2;
        case 3: return 10 * layer + 3;
        case 4: return 10 * layer + 4;
        case 5: return 10 * layer + 5;
        case 6: return 10 * layer + 6;
        case 7: return 10 * layer + 7;
        // Any xu outside 0..7 falls back to the layer base, so layer 3 with xu 9 gives 30 and
        // shares the slot of xu 0.
        default:return 10 * layer;
      }
    }
  }

  static class Internals {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly global::App.Controls.Settings Instance;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static int Revision;

    /// <summary>
    /// Runs once before the first use of Internals, which makes Instance a single shared Settings
    /// object.
    /// </summary>
    static Internals() {
      Instance = new global::App.Controls.Settings();
    }

    /// <summary>
    /// Orders shapes by kind rank first: Group is 2, Leaf is 1 and any other case is 0. A positive
    /// result means left sorts after right. For example, Group against Leaf returns 2 - 1 = 1.
    /// </summary>
    internal static int Compare(global::App.Controls.Shape2 left, global::App.Controls.Shape2 right, Unit unit) {
      int leftTag;
      if (left is global::App.Controls.Shape2.Group) {
        leftTag = 2;
      }
      else if (left is global::App.Controls.Shape2.Leaf) {
        leftTag = 1;
      }
      else {
        leftTag = 0;
      }
      int rightTag;
      if (right is global::App.Controls.Shape2.Group) {
        rightTag = 2;
      }
      else if (right is global::App.Controls.Shape2.Leaf) {
        rightTag = 1;
      }
      else {
        rightTag = 0;
      }
      if (leftTag == rightTag) {
        // Within the same rank, Coordinate values are compared by di and then by dj. Any other
        // same-rank pair counts as equal.
        if (left is global::App.Controls.Shape2.Coordinate) {
          global::App.Controls.Shape2.Coordinate leftPoint = (global::App.Controls.Shape2.Coordinate)left;
          global::App.Controls.Shape2.Coordinate rightPoint = (global::App.Controls.Shape2.Coordinate)right;
          IComparer comparer = LanguagePrimitives.GenericComparer;
          double leftValue = leftPoint.di;
          double rightValue = rightPoint.di;
          int result;
          // The three direct tests settle every ordered pair of doubles. The generic comparer is
          // reached only when one value is NaN, because every comparison with NaN is false.
          if (leftValue < rightValue) {
            result = -1;
          }
          else if (leftValue > rightValue) {
            result = 1;
          }
          else if (leftValue == rightValue) {
            result = 0;
          }
          else {
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, leftValue, rightValue);
          }
          // A difference in di decides the order. Only when di is equal, for example 2.0 against
          // 2.0, does dj break the tie.
          if (result < 0) {
            return result;
          }
          else if (result > 0) {
            return result;
          }
          comparer = LanguagePrimitives.GenericComparer;
          leftValue = leftPoint.dj;
          rightValue = rightPoint.dj;
          if (leftValue < rightValue) {
            return -1;
          }
          else if (leftValue > rightValue) {
            return 1;
          }
          else if (leftValue == rightValue) {
            return 0;
          }
          else {
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, leftValue, rightValue);
          }
        }
        else {
          return 0;
        }
      }
      else {
        // Different ranks never look at coordinates, so a Leaf always sorts before a Group
        // whatever its fields hold.
        return leftTag - rightTag;
      }
    }

    /// <summary>
    /// Follows the same ordering as Compare, but uses the supplied comparer for NaN cases instead
    /// of the default generic comparer.
    /// </summary>
    internal static int CompareWithComparer(IComparer comparer, global::App.Controls.Shape2 left, global::App.Controls.Shape2 right, Unit unit) {
      int leftTag;
      if (left is global::App.Controls.Shape2.Group) {
        leftTag = 2;
      }
      else if (left is global::App.Controls.Shape2.Leaf) {
        leftTag = 1;
      }
      else {
        leftTag = 0;
      }
      int rightTag;
      if (right is global::App.Controls.Shape2.Group) {
        rightTag = 2;
      }
      else if (right is global::App.Controls.Shape2.Leaf) {
        rightTag = 1;
      }
      else {
        rightTag = 0;
      }
      if (leftTag == rightTag) {
        if (left is global::App.Controls.Shape2.Coordinate) {
          global::App.Controls.Shape2.Coordinate leftPoint = (global::App.Controls.Shape2.Coordinate)left;
          global::App.Controls.Shape2.Coordinate rightPoint = (global::App.Controls.Shape2.Coordinate)right;
          double leftValue = leftPoint.di;
          double rightValue = rightPoint.di;
          int result;
          if (leftValue < rightValue) {
            result = -1;
          }
          else if (leftValue > rightValue) {
            result = 1;
          }
          else if (leftValue == rightValue) {
            result = 0;
          }
          else {
            // This branch is taken only when di is NaN on at least one side, so the caller's
            // comparer decides how NaN orders.
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, leftValue, rightValue);
          }
          if (result < 0) {
            return result;
          }
          else if (result > 0) {
            return result;
          }
          leftValue = leftPoint.dj;
          rightValue = rightPoint.dj;
          if (leftValue < rightValue) {
            return -1;
          }
          else if (leftValue > rightValue) {
            return 1;
          }
          else if (leftValue == rightValue) {
            return 0;
          }
          else {
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, leftValue, rightValue);
          }
        }
        else {
          return 0;
        }
      }
      else {
        return leftTag - rightTag;
      }
    }

    /// <summary>
    /// Adapts a RenderCallback to a function from a Canvas to an IDisposable by passing each canvas
    /// straight to the callback.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ForwardingFunc : FSharpFunc<global::System.Windows.Controls.Canvas, global::System.IDisposable> {
      public global::App.Controls.RenderCallback Inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ForwardingFunc(global::App.Controls.RenderCallback callback) {
        this.Inner = callback;
      }

      public override global::System.IDisposable Invoke(global::System.Windows.Controls.Canvas canvas) {
        return this.Inner.Invoke(canvas);
      }
    }

    /// <summary>
    /// A shared do-nothing render function: each call returns a new NoopDisposable, so disposing
    /// what it returns has no effect.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EmptyDisposableFunc : FSharpFunc<global::System.Windows.Controls.Canvas, global::System.IDisposable> {
      internal static readonly global::App.Controls.Internals.EmptyDisposableFunc Instance;

      static EmptyDisposableFunc() {
        Instance = new global::App.Controls.Internals.EmptyDisposableFunc();
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EmptyDisposableFunc() { }

      public override global::System.IDisposable Invoke(global::System.Windows.Controls.Canvas canvas) {
        return new global::App.Controls.Internals.NoopDisposable();
      }
    }

    [global::System.Serializable]
    [StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class NoopDisposable : global::System.IDisposable {
      void global::System.IDisposable.Dispose() { }
    }

    /// <summary>
    /// Combines two hooks into one render function that applies both to the same canvas.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PairFunc : FSharpFunc<global::System.Windows.Controls.Canvas, global::System.IDisposable> {
      public global::App.Controls.RenderHook First;

      public global::App.Controls.RenderHook Second;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal PairFunc(global::App.Controls.RenderHook first, global::App.Controls.RenderHook second) {
        this.First = first;
        this.Second = second;
      }

      public override global::System.IDisposable Invoke(global::System.Windows.Controls.Canvas canvas) {
        // First's factory runs before Second's. If First throws, Second is never invoked.
        global::System.IDisposable firstDisposable = this.First.renderFactory.Invoke(canvas);
        global::System.IDisposable secondDisposable = this.Second.renderFactory.Invoke(canvas);
        // The returned object owns both results, and disposing it releases them in the order they
        // were created.
        return new global::App.Controls.Internals.CompositeDisposable { Left = firstDisposable, Right = secondDisposable };
      }
    }

    [global::System.Serializable]
    [StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class CompositeDisposable : global::System.IDisposable {
      public global::System.IDisposable Left;

      public global::System.IDisposable Right;

      void global::System.IDisposable.Dispose() {
        // Left is disposed before Right. An exception from Left's Dispose propagates before Right
        // is disposed.
        this.Left.Dispose();
        this.Right.Dispose();
      }
    }
  }
}
