/*
 * Turns pointer presses on the overlay into selection and drag gestures on the first layer of a
 * workflow. Hit-testing returns the bound elements under a point, topmost first. Separate press
 * handlers select, clear, draw a rubber band or drag the selection. The gestures are async
 * workflows started on the current thread. They end when a primary release or a filtered key-down
 * reaches the overlay.
 */
namespace Interaction {
  using System;
  using System.Collections.Generic;
  using Avalonia;
  using Avalonia.Input;
  using Avalonia.Interactivity;
  using Microsoft.FSharp.Collections;
  using Microsoft.FSharp.Control;
  using Microsoft.FSharp.Core;
  using Microsoft.FSharp.Core.CompilerServices;
  using Documents;
  using Editing;
  using Frames;

  public static partial class PressSubscriptions {
    /// <summary>
    /// The bound elements of the first layer under a point of the canvas, topmost first.
    /// </summary>
    internal static FSharpList<Binding> ElementsAt(ParentDescriptor workflow, double x, double y) {
      // Every element of the first layer whose handle contains the point is kept, selectable or
      // not; later filters decide which can be selected.
      List<CanvasEntries.EntryHandle> hits = new List<CanvasEntries.EntryHandle>();
      foreach (CanvasEntries.EntryHandle handle in workflow.Store().Entries) {
        if (handle.Contains(x, y) && handle.Element() is Binding) {
          hits.Add(handle);
        }
      }
      // A stable sort keeps the store order among equal z-indexes; the later one lies on top.
      List<CanvasEntries.EntryHandle> ordered = new List<CanvasEntries.EntryHandle>(hits);
      // The comparer orders by z-index, highest first, and breaks ties by position in hits, later
      // first, so no two hits compare equal. Example: hits A(z1), B(z2), C(z1) give B, C, A.
      ordered.Sort((left, right) => right.ZIndex() != left.ZIndex() ? right.ZIndex().CompareTo(left.ZIndex()) : hits.IndexOf(right).CompareTo(hits.IndexOf(left)));
      FSharpList<Binding> result = FSharpList<Binding>.Empty;
      // Consing from the end makes ordered[0], the topmost hit, the head of the list.
      for (int i = ordered.Count - 1; i >= 0; i--) {
        result = FSharpList<Binding>.Cons((Binding)ordered[i].Element(), result);
      }
      return result;
    }

    /// <summary>
    /// The primary-button releases on the overlay.
    /// </summary>
    internal static IObservable<PointerReleasedEventArgs> Releases(OverlayCanvas overlay) {
      // Each subscription adds a released handler to the overlay, and disposing it removes the
      // handler.
      return ObservableModule.Filter<PointerReleasedEventArgs>(PrimaryButtonReleasedFilter.Instance, RuntimeHelpers.CreateEvent<EventHandler<PointerReleasedEventArgs>, PointerReleasedEventArgs>(
        new AddReleasedHandler(overlay), new RemoveReleasedHandler(overlay), ReleasedAdapterFactory.Instance));
    }

    /// <summary>
    /// The pointer moves on the overlay.
    /// </summary>
    internal static IObservable<PointerEventArgs> Moves(OverlayCanvas overlay) {
      return RuntimeHelpers.CreateEvent<EventHandler<PointerEventArgs>, PointerEventArgs>(
        new CanvasDrawing.PointerMovedAttacherB(overlay), new CanvasDrawing.PointerMovedDetacherB(overlay), CanvasDrawing.PointerMovedHandlerFactoryB.Factory);
    }

    /// <summary>
    /// The keys pressed on the overlay, seen before its children see them.
    /// </summary>
    internal static IObservable<KeyEventArgs> KeyDowns(OverlayCanvas overlay) {
      // Tunnel routing lets the overlay see a key before its descendants do. The third function
      // turns an F# curried function into an EventHandler delegate.
      return RuntimeHelpers.CreateEvent<EventHandler<KeyEventArgs>, KeyEventArgs>(
        FSharpFunc<EventHandler<KeyEventArgs>, Unit>.FromConverter(h => { overlay.AddHandler(InputElement.KeyDownEvent, h, RoutingStrategies.Tunnel); return null; }),
        FSharpFunc<EventHandler<KeyEventArgs>, Unit>.FromConverter(h => { overlay.RemoveHandler(InputElement.KeyDownEvent, h); return null; }),
        FSharpFunc<FSharpFunc<object, FSharpFunc<KeyEventArgs, Unit>>, EventHandler<KeyEventArgs>>.FromConverter(f => (sender, e) => FSharpFunc<object, KeyEventArgs>.InvokeFast(f, sender, e)));
    }

    /// <summary>
    /// A press selects the element under the pointer; with Shift held it toggles it.
    /// </summary>
    internal sealed partial class PressSourceCapture {
      public override Unit Invoke(PointerPressedEventArgs e) {
        FSharpOption<Document> document = Target.Workflow.Document();
        if (document == null) {
          return null;
        }
        PointerState state = new PointerState(e, Target.Overlay);
        // Only selectable hits reach the selection function built from the pointer state and the
        // document.
        FSharpList<Binding> items = ListModule.Filter<Binding>(SelectableItemFilter.Instance, ElementsAt(Target.Workflow, state.PointX, state.PointY));
        ((FSharpFunc<FSharpList<Binding>, Unit>)new SpecializerFactory(state, document.Value).Specialize<Binding>()).Invoke(items);
        return null;
      }
    }

    /// <summary>
    /// A press on no element draws a rubber band until the release, which selects the elements
    /// inside the band, or until Escape, which selects nothing.
    /// </summary>
    internal sealed partial class PressSourceHolder {
      public override Unit Invoke(PointerPressedEventArgs e) {
        ParentDescriptor workflow = Target.Workflow;
        FSharpOption<Document> document = workflow.Document();
        OverlayCanvas overlay = Target.Overlay;
        PointerState state = new PointerState(e, overlay);
        // The band starts only if there is a document and no bound element at all under the press
        // point.
        if (document == null || !ElementsAt(workflow, state.PointX, state.PointY).IsEmpty) {
          return null;
        }
        FrameModel origin = new FrameModel(null, state.PointX, state.PointY, 0.0, 0.0);
        // The band begins as a zero-size rectangle at the press point; update overwrites it as the
        // pointer moves.
        FSharpRef<Rect> band = new FSharpRef<Rect>(new Rect(state.PointX, state.PointY, 0.0, 0.0));
        FSharpRef<bool> cancelled = new FSharpRef<bool>(false);
        // The key branch sets cancelled before it emits, so finish sees the flag when it runs.
        IObservable<EventArgs> stops = ObservableModule.Merge<EventArgs>(
          ObservableModule.Map<PointerReleasedEventArgs, PointerEventArgs>(ReleasedArgsIdentity.Instance, Releases(overlay)),
          ObservableModule.Map<KeyEventArgs, EventArgs>(FSharpFunc<KeyEventArgs, EventArgs>.FromConverter(k => { cancelled.contents = true; return k; }),
            ObservableModule.Filter<KeyEventArgs>(EnterKeyFilter.Instance, KeyDowns(overlay))));
        FSharpFunc<Rect, Unit> update = FSharpFunc<Rect, Unit>.FromConverter(rect => { band.contents = rect; return null; });
        FSharpFunc<Unit, Unit> finish = FSharpFunc<Unit, Unit>.FromConverter(unit => {
          // The last band rectangle from update is used; a cancelled band selects nothing and
          // leaves the selection as it was.
          if (!cancelled.contents) {
            SelectInside(workflow, document.Value, band.contents);
          }
          return UnitIdentity.Instance.Invoke(unit);
        });
        // StartImmediate runs the workflow on the current thread up to its first wait, so the band
        // is set up before this handler returns.
        FSharpAsync.StartImmediate(new CanvasDrawing.RectangleSpawner<EventArgs>(overlay.Frame, origin, e.Pointer, Moves(overlay), stops, update, finish).Invoke(null), null);
        return null;
      }
    }

    /// <summary>
    /// Selects the unselected elements that lie wholly inside a rectangle.
    /// </summary>
    internal static void SelectInside(ParentDescriptor workflow, Document document, Rect rect) {
      FSharpList<Binding> inside = FSharpList<Binding>.Empty;
      foreach (CanvasEntries.EntryHandle handle in workflow.Store().Entries) {
        FrameModel frame = handle as FrameModel;
        // Rect.Contains(Rect) needs the whole frame inside the band; a frame that only overlaps it
        // is left out, as are handles that are not FrameModels.
        if (frame != null && handle.Element() is Binding && rect.Contains(new Rect(frame.Left(), frame.Top(), frame.Width(), frame.Height()))) {
          inside = FSharpList<Binding>.Cons((Binding)handle.Element(), inside);
        }
      }
      // Only unselected entries are set; nothing is deselected here, so an earlier selection
      // remains.
      FSharpList<EntryBase> entries = ListModule.Filter<EntryBase>(UnselectedItemFilter.Instance, ListModule.Map<Binding, EntryBase>(ItemUnboxer.Instance, inside));
      foreach (EntryBase entry in entries) {
        entry.SetSelected(true);
      }
    }

    /// <summary>
    /// A press on a selected element drags the selected movable elements: copies of them follow
    /// the pointer on a layer above the canvas, and the release moves them, as one change of the
    /// document. Escape leaves them where they were.
    /// </summary>
    internal sealed partial class PressSourceCapturePrimary {
      public override Unit Invoke(PointerPressedEventArgs e) {
        ParentDescriptor workflow = Target.Workflow;
        FSharpOption<Document> document = workflow.Document();
        OverlayCanvas overlay = Target.Overlay;
        PointerState state = new PointerState(e, overlay);
        FSharpList<Binding> under = document == null ? FSharpList<Binding>.Empty : ListModule.Filter<Binding>(SelectableItemFilter.Instance, ElementsAt(workflow, state.PointX, state.PointY));
        // The drag starts only when the topmost selectable element under the pointer is already
        // selected; otherwise other press handlers deal with the press.
        if (under.IsEmpty || !((EntryBase)(object)under.Head).IsSelected()) {
          return null;
        }
        List<FrameModel> frames = new List<FrameModel>();
        FSharpList<CanvasHandler> builders = FSharpList<CanvasHandler>.Empty;
        foreach (EntryBase entry in document.Value.Selection()) {
          Binding binding = entry as Binding;
          // Only selected bindings that pass BK().ak() and have FrameModel handles are moved, each
          // with a canvas handler for its copy.
          if (binding != null && binding.BK().ak() && binding.Handle() is FrameModel) {
            frames.Add((FrameModel)binding.Handle());
            builders = FSharpList<CanvasHandler>.Cons(new CanvasHandler(binding.BK().aj()), builders);
          }
        }
        // The origin is snapped, so the offsets passed to move are measured from a snapped point.
        FrameModel origin = new FrameModel(null, Snapping.Snap(state.PointX, e), Snapping.Snap(state.PointY, e), 0.0, 0.0);
        IObservable<EventArgs> stops = ObservableModule.Merge<EventArgs>(
          ObservableModule.Map<PointerReleasedEventArgs, PointerEventArgs>(ReleasedArgsIdentitySecond.Instance, ObservableModule.Filter<PointerReleasedEventArgs>(PrimaryButtonReleasedFilterSecond.Instance,
            RuntimeHelpers.CreateEvent<EventHandler<PointerReleasedEventArgs>, PointerReleasedEventArgs>(new AddReleasedHandlerSecond(overlay), new RemoveReleasedHandlerSecond(overlay), ReleasedAdapterFactorySecond.Instance))),
          ObservableModule.Map<KeyEventArgs, EventArgs>(KeyArgsIdentitySecond.Instance, ObservableModule.Filter<KeyEventArgs>(EnterKeyFilterSecond.Instance, KeyDowns(overlay))));
        FSharpFunc<double, FSharpFunc<double, Unit>> move = FSharpFunc<double, FSharpFunc<double, Unit>>.FromConverter(dx => FSharpFunc<double, Unit>.FromConverter(dy => {
          // A zero offset is skipped, so no empty "Move" update is recorded.
          if (dx != 0.0 || dy != 0.0) {
            // BeginUpdate and EndUpdate group all frame moves into one change of the document.
            document.Value.BeginUpdate("Move");
            foreach (FrameModel frame in frames) {
              frame.MoveBy(dx, dy);
            }
            document.Value.EndUpdate();
          }
          return null;
        }));
        // Flushing the document's changes when the gesture ends commits the recorded moves.
        FSharpFunc<Unit, Unit> finish = FSharpFunc<Unit, Unit>.FromConverter(unit => { document.Value.Changes().Flush(); return null; });
        // Marking the press handled stops handlers that ignore handled events from also acting on
        // it.
        e.Handled = true;
        FSharpAsync.StartImmediate(new CanvasDrawing.CanvasBuildWorkflow<EventArgs>(builders, overlay.Frame, origin, e.Pointer, Moves(overlay), stops, move, finish, UnitIdentity.Instance).Invoke(null), null);
        return null;
      }
    }

    /// <summary>
    /// A press on no element clears the selection and closes the open elements.
    /// </summary>
    internal sealed partial class PressSourceCaptureSecond {
      public override Unit Invoke(PointerPressedEventArgs e) {
        FSharpOption<Document> document = Target.Workflow.Document();
        if (document == null) {
          return null;
        }
        PointerState state = new PointerState(e, Target.Overlay);
        // Any bound element under the point, selectable or not, keeps the selection and the open
        // entries.
        if (ElementsAt(Target.Workflow, state.PointX, state.PointY).IsEmpty) {
          document.Value.Selection().Clear();
          document.Value.OpenEntries().Clear();
        }
        return null;
      }
    }
  }
}
