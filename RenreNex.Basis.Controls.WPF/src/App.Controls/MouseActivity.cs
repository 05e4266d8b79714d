/*
 * Builds one observable that fires when the element loses mouse capture or when the right mouse
 * button is pressed on it. Each event source is created from an add function, a remove function
 * and a handler factory. Subscribing attaches a handler to the element's event, and disposing the
 * subscription detaches it. Both streams are mapped to EventArgs and merged. Because the original
 * event argument object passes through unchanged, subscribers can downcast it to tell a capture
 * loss from a right-button press.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace App.Controls {
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static class MouseActivity {
    // Returns an observable of lost mouse capture and right button presses.
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 0 })]
    public static IObservable<EventArgs> MouseEvents(UIElement element) {
      // Nothing is attached to the element here. LostMouseCapture gets a handler only when an
      // observer subscribes, and each subscription adds its own handler.
      IEvent<MouseEventHandler, MouseEventArgs> lostCapture = RuntimeHelpers.CreateEvent<MouseEventHandler, MouseEventArgs>(new global::App.Controls.MouseActivity.MouseCaptureAdder(element), new global::App.Controls.MouseActivity.MouseCaptureRemover(element), global::App.Controls.MouseActivity.MouseHandlerFactory.Instance);
      IObservable<EventArgs> lostCaptureArgs = ObservableModule.Map<MouseEventArgs, EventArgs>(global::App.Controls.MouseActivity.MouseArgsToEventArgs.Instance, lostCapture);
      IObservable<EventArgs> first = lostCaptureArgs;
      IEvent<MouseButtonEventHandler, MouseButtonEventArgs> rightButton = RuntimeHelpers.CreateEvent<MouseButtonEventHandler, MouseButtonEventArgs>(new global::App.Controls.MouseActivity.RightButtonAdder(element), new global::App.Controls.MouseActivity.RightButtonRemover(element), global::App.Controls.MouseActivity.RightButtonHandlerFactory.Instance);
      // The merged stream carries both sources, so one subscription receives events from both.
      return ObservableModule.Merge<EventArgs>(first, ObservableModule.Map<MouseButtonEventArgs, EventArgs>(global::App.Controls.MouseActivity.RightButtonArgsToEventArgs.Instance, rightButton));
    }

    /// <summary>
    /// Attaches the given handler to the element's LostMouseCapture event. Returning null produces
    /// the Unit result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class MouseCaptureAdder : FSharpFunc<MouseEventHandler, Unit> {
      public UIElement Element;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal MouseCaptureAdder(UIElement element) {
        this.Element = element;
      }

      public override Unit Invoke(MouseEventHandler handler) {
        this.Element.LostMouseCapture += handler;
        return null;
      }
    }

    /// <summary>
    /// Detaches the handler from LostMouseCapture. It must receive the same delegate instance that
    /// was added, or the removal has no effect.
    /// </summary>
    [global::System.Serializable]
    internal sealed class MouseCaptureRemover : FSharpFunc<MouseEventHandler, Unit> {
      public UIElement Element;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal MouseCaptureRemover(UIElement element) {
        this.Element = element;
      }

      public override Unit Invoke(MouseEventHandler handler) {
        this.Element.LostMouseCapture -= handler;
        return null;
      }
    }

    /// <summary>
    /// Holds a curried handler that takes the sender and then the arguments. Dispatch has the
    /// two-parameter shape that MouseEventHandler needs.
    /// </summary>
    [global::System.Serializable]
    [System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class MouseMoveDispatcher {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> Handler;

      public MouseMoveDispatcher(FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> handler) {
        Handler = handler;
      }

      internal void Dispatch(object sender, MouseEventArgs args) {
        // InvokeFast applies both arguments in a single call instead of applying the curried
        // function one argument at a time.
        FSharpFunc<object, MouseEventArgs>.InvokeFast<Unit>(Handler, sender, args);
      }
    }

    /// <summary>
    /// Shared factory that wraps a curried handler in a new MouseMoveDispatcher and returns a
    /// MouseEventHandler bound to its Dispatch method.
    /// </summary>
    [global::System.Serializable]
    internal sealed class MouseHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>>, MouseEventHandler> {
      internal static readonly global::App.Controls.MouseActivity.MouseHandlerFactory Instance;

      static MouseHandlerFactory() {
        Instance = new global::App.Controls.MouseActivity.MouseHandlerFactory();
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal MouseHandlerFactory() { }

      public override MouseEventHandler Invoke(FSharpFunc<object, FSharpFunc<MouseEventArgs, Unit>> handler) {
        return new MouseEventHandler(new global::App.Controls.MouseActivity.MouseMoveDispatcher(handler).Dispatch);
      }
    }

    /// <summary>
    /// Upcasts MouseEventArgs to EventArgs without copying, so the original arguments reach
    /// subscribers.
    /// </summary>
    [global::System.Serializable]
    internal sealed class MouseArgsToEventArgs : FSharpFunc<MouseEventArgs, EventArgs> {
      internal static readonly global::App.Controls.MouseActivity.MouseArgsToEventArgs Instance;

      static MouseArgsToEventArgs() {
        Instance = new global::App.Controls.MouseActivity.MouseArgsToEventArgs();
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal MouseArgsToEventArgs() { }

      public override EventArgs Invoke(MouseEventArgs args) {
        return args;
      }
    }

    /// <summary>
    /// Attaches the handler to MouseRightButtonDown. Returning null produces the Unit result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RightButtonAdder : FSharpFunc<MouseButtonEventHandler, Unit> {
      public UIElement Element;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal RightButtonAdder(UIElement element) {
        this.Element = element;
      }

      public override Unit Invoke(MouseButtonEventHandler handler) {
        this.Element.MouseRightButtonDown += handler;
        return null;
      }
    }

    /// <summary>
    /// Detaches the handler from MouseRightButtonDown and needs the same delegate instance that was
    /// added.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RightButtonRemover : FSharpFunc<MouseButtonEventHandler, Unit> {
      public UIElement Element;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal RightButtonRemover(UIElement element) {
        this.Element = element;
      }

      public override Unit Invoke(MouseButtonEventHandler handler) {
        this.Element.MouseRightButtonDown -= handler;
        return null;
      }
    }

    /// <summary>
    /// Adapts a curried sender-then-arguments handler to the two-parameter shape that
    /// MouseButtonEventHandler needs.
    /// </summary>
    [global::System.Serializable]
    [System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class RightButtonDispatcher {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>> Handler;

      public RightButtonDispatcher(FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>> handler) {
        Handler = handler;
      }

      internal void Dispatch(object sender, MouseButtonEventArgs args) {
        FSharpFunc<object, MouseButtonEventArgs>.InvokeFast<Unit>(Handler, sender, args);
      }
    }

    /// <summary>
    /// Shared factory that wraps a curried handler in a new RightButtonDispatcher for each call.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RightButtonHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>>, MouseButtonEventHandler> {
      internal static readonly global::App.Controls.MouseActivity.RightButtonHandlerFactory Instance;

      static RightButtonHandlerFactory() {
        Instance = new global::App.Controls.MouseActivity.RightButtonHandlerFactory();
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal RightButtonHandlerFactory() { }

      public override MouseButtonEventHandler Invoke(FSharpFunc<object, FSharpFunc<MouseButtonEventArgs, Unit>> handler) {
        return new MouseButtonEventHandler(new global::App.Controls.MouseActivity.RightButtonDispatcher(handler).Dispatch);
      }
    }

    /// <summary>
    /// Upcasts MouseButtonEventArgs to EventArgs, and the original object passes through unchanged.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RightButtonArgsToEventArgs : FSharpFunc<MouseButtonEventArgs, EventArgs> {
      internal static readonly global::App.Controls.MouseActivity.RightButtonArgsToEventArgs Instance;

      static RightButtonArgsToEventArgs() {
        Instance = new global::App.Controls.MouseActivity.RightButtonArgsToEventArgs();
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal RightButtonArgsToEventArgs() { }

      public override EventArgs Invoke(MouseButtonEventArgs args) {
        return args;
      }
    }
  }
}
