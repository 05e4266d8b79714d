/*
 * Int-backed enums for chart drawing: marker shapes and styles, dash and line styles, alignments,
 * axis kinds and a flag set of chart options.
 */
using System;
using System.ComponentModel;
namespace Domain
{
  /// <summary>
  /// Each even value is an outline shape and the odd value after it is its filled form, for example
  /// Square = 2 and SquareFilled = 3.
  /// </summary>
  public enum MarkerShape : int
  {
    Circle = 0,
    CircleFilled = 1,
    Square = 2,
    SquareFilled = 3,
    Triangle = 4,
    TriangleFilled = 5,
    Diamond = 6,
    DiamondFilled = 7,
  }

  /// <summary>
  /// Members combine bitwise, for example Legend | Axes = 3; Grid is 2048, above Legacy at 1024, so
  /// every nonzero member is a distinct bit.
  /// </summary>
  [Flags]
  public enum ChartOptions : int
  {
    None = 0,
    Legend = 1,
    Axes = 2,
    Grid = 2048,
    Border = 4,
    Shadow = 8,
    Background = 16,
    Frame = 32,
    Labels = 64,
    Ticks = 128,
    Values = 256,
    Scale = 512,
    Legacy = 1024,
  }

  public enum Alignment : int
  {
    Left = 0,
    Center = 1,
    Right = 2,
  }

  public enum LineStyle : int
  {
    Solid = 0,
    Dashed = 1,
    Dotted = 2,
    DashDot = 3,
    Double = 4,
  }

  /// <summary>
  /// Values go through TextAlignment2Converter wherever ComponentModel type conversion is used,
  /// such as property grids.
  /// </summary>
  [TypeConverter(typeof(TextAlignment2Converter))]
  public enum TextAlignment2 : int
  {
    Top = 0,
    Middle = 1,
    Bottom = 2,
    Baseline = 3,
  }

  public enum AxisKind : int
  {
    X = 0,
    Y = 1,
    Z = 2,
    Theta = 3,
    Radius = 4,
  }

  public enum DashStyle : int
  {
    Solid = 0,
    SolidThin = 1,
    Dash = 2,
    DashThin = 3,
    DashDot = 4,
    DashDotThin = 5,
    Dot = 6,
    DotThin = 7,
  }

  public enum MarkerStyle : int
  {
    None = 0,
    Point = 1,
    Circle = 2,
    Cross = 3,
    Plus = 4,
    Star = 5,
    Diamond = 6,
    Triangle = 7,
    Square = 8,
    Pentagon = 9,
  }
}
