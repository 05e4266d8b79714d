/*
 * Measures a string by laying it out in a new TextBlock and reading the block's desired width and
 * height.
 */
using System.Windows;
using System.Windows.Controls;
using System;
using Microsoft.FSharp.Core;

namespace App.Controls {
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static class TextMeasure {
    // Computes the size of the text in pixels.
    public static Tuple<double, double> MeasureText(string text) {
      TextBlock block = new TextBlock();
      block.Text = text;
      // An unbounded constraint keeps the text from wrapping or being clipped. The new block is
      // not in any tree, so it uses default font settings rather than inherited ones.
      block.Measure(new Size(double.MaxValue, double.MaxValue));
      Size widthSize = block.DesiredSize;
      double width = widthSize.Width;
      Size heightSize = block.DesiredSize;
      return new Tuple<double, double>(width, heightSize.Height);
    }
  }
}
