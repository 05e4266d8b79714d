/*
 * Finds the UIElement under the mouse by running a WPF visual hit test at the event's position
 * relative to the element. It returns None when nothing is hit or when the visual hit is not a
 * UIElement.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.FSharp.Core;

namespace App.Controls {
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static class HitTesting {
    // Perform the hit test.
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
    public static FSharpOption<UIElement> HitTestElement(UIElement element, MouseEventArgs args) {
      // The position is taken relative to the element because VisualTreeHelper.HitTest expects
      // coordinates in that element's space.
      Point position = args.GetPosition(element);
      HitTestResult result = VisualTreeHelper.HitTest(element, position);
      if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<HitTestResult>(result, null)) {
        DependencyObject visualHit = result.VisualHit;
        // VisualHit can be a visual that is not a UIElement, and such a hit yields None rather
        // than an element. A null FSharpOption is how None is represented.
        UIElement hitElement = visualHit as UIElement;
        if (hitElement != null) {
          UIElement found = hitElement;
          return FSharpOption<UIElement>.Some(found);
        } else {
          return null;
        }
      } else {
        return null;
      }
    }
  }
}
