/*
 * Writes shape geometry and dash patterns as XML child elements, and holds shared preset brushes,
 * dash and hatch styles and XML readers built from parser combinators. The writers emit plain
 * child elements (x, y, width, height, item) through XmlConvert, so numbers are culture-invariant.
 * The Presets readers expect matching element names: ReadDashStyle reads the dash/item layout that
 * WriteDashStyle produces. Presets fills each of its readonly fields once in its static
 * constructor, and the FillStyleValues, DashStyleValues and ColorValues getters return those
 * fields. ColorComparer orders and tests brushes field by field, and NodeFinder scans an
 * enumerator for the first context that a matcher accepts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using App.Contracts;
using App.Bases;
using ConnectorDragging;

namespace XmlParsing {
  [CompilationMapping(SourceConstructFlags.Module)]
  public static partial class XmlShapeWriter {
    /// <summary>
    /// Writes the box as four sibling elements x, y, width and height into whatever element the
    /// writer has open, so the caller must open and close the enclosing element. XmlConvert formats
    /// each double culture-invariantly, so 1.5 is written as 1.5 and never as 1,5, and infinities
    /// come out as INF or -INF.
    /// </summary>
    [CompilationArgumentCounts(new int[]{ 1, 1 })]
    [CompilationSourceName("writeRectContents")]
    public static void WriteRectContents(Box box, XmlWriter writer) {
      writer.WriteElementString("x", XmlConvert.ToString(box.XValue));
      writer.WriteElementString("y", XmlConvert.ToString(box.YValue));
      writer.WriteElementString("width", XmlConvert.ToString(box.WidthValue));
      writer.WriteElementString("height", XmlConvert.ToString(box.HeightValue));
    }
    /// <summary>
    /// Uses the same scheme as WriteRectContents, with only x and y. No wrapping element is
    /// written, so the caller supplies it.
    /// </summary>
    [CompilationArgumentCounts(new int[]{ 1, 1 })]
    [CompilationSourceName("writePointContents")]
    public static void WritePointContents(Point point, XmlWriter writer) {
      writer.WriteElementString("x", XmlConvert.ToString(point.XValue));
      writer.WriteElementString("y", XmlConvert.ToString(point.YValue));
    }
    /// <summary>
    /// Writes width, then height, from the page size's Width and Height, again without an enclosing
    /// element.
    /// </summary>
    [CompilationArgumentCounts(new int[]{ 1, 1 })]
    [CompilationSourceName("writeSizeContents")]
    public static void WriteSizeContents(PageSize size, XmlWriter writer) {
      writer.WriteElementString("width", XmlConvert.ToString(size.Width));
      writer.WriteElementString("height", XmlConvert.ToString(size.Height));
    }
    /// <summary>
    /// Passes the shared DoubleToString function so each double in the optional list is formatted
    /// by XmlConvert, the same way the other writers in this class format their numbers.
    /// </summary>
    [CompilationArgumentCounts(new int[]{ 1, 1 })]
    [CompilationSourceName("writeOptionFloats")]
    public static void WriteOptionFloats(FSharpOption<FSharpList<double>> values, XmlWriter writer) {
      WriteOption<double>(values, DoubleToString.Instance, writer);
    }
    /// <summary>
    /// Writes one dash element holding an item element for each pattern entry, in pattern order;
    /// ReadDashStyle in Presets parses this layout back. Example: DotDashStyle, with pattern {3,
    /// 3}, gives a dash element with two items that each hold 3. SolidDashStyle, with an empty
    /// pattern, gives an empty dash element.
    /// </summary>
    [CompilationArgumentCounts(new int[]{ 1, 1 })]
    [CompilationSourceName("writeDashStyle")]
    public static void WriteDashStyle(DashStyle style, XmlWriter writer) {
      writer.WriteStartElement("dash");
      int[] pattern = style.pattern;
      // Each int goes through XmlConvert, so a negative value keeps its leading minus sign and no
      // group separators are added.
      for (int index = 0; index < pattern.Length; index++) {
        int item = pattern[index];
        writer.WriteElementString("item", XmlConvert.ToString(item));
      }
      writer.WriteEndElement();
    }
    /// <summary>
    /// An F# function object that formats a double with XmlConvert; WriteOptionFloats passes it
    /// where a function value is needed. It holds no state, so the single Instance created in the
    /// static constructor is shared by all callers.
    /// </summary>
    [Serializable]
    internal sealed class DoubleToString : FSharpFunc<double, string> {
      [System.Diagnostics.DebuggerNonUserCode]
      internal DoubleToString() {
      }
      public override string Invoke(double value) {
        return XmlConvert.ToString(value);
      }
      internal static readonly DoubleToString Instance;
      static DoubleToString() {
        Instance = new DoubleToString();
      }
    }
  }
  /// <summary>
  /// Exposes the solid hatch preset under the qualified name FillStyleValues.Solid; the getter
  /// returns the Presets field on every call.
  /// </summary>
  [RequireQualifiedAccess]
  [CompilationRepresentation(CompilationRepresentationFlags.ModuleSuffix)]
  [CompilationMapping(SourceConstructFlags.Module)]
  public static class FillStyleValues {
    [CompilationMapping(SourceConstructFlags.Value)]
    [CompiledName("Solid")]
    public static HatchStyle Solid {
      get {
        return Presets.SolidFill;
      }
    }
  }
  /// <summary>
  /// Gives qualified access to the solid and dotted dash presets. Each getter returns the matching
  /// Presets field.
  /// </summary>
  [RequireQualifiedAccess]
  [CompilationRepresentation(CompilationRepresentationFlags.ModuleSuffix)]
  [CompilationMapping(SourceConstructFlags.Module)]
  public static class DashStyleValues {
    [CompilationMapping(SourceConstructFlags.Value)]
    [CompiledName("Solid")]
    public static DashStyle SolidDash {
      get {
        return Presets.SolidDashStyle;
      }
    }
    [CompilationMapping(SourceConstructFlags.Value)]
    [CompiledName("Dot")]
    public static DashStyle DotDash {
      get {
        return Presets.DotDashStyle;
      }
    }
  }
  /// <summary>
  /// Named brushes. Each getter reads the matching Presets field, so the value exists once Presets'
  /// static constructor has run on first access.
  /// </summary>
  [RequireQualifiedAccess]
  [CompilationRepresentation(CompilationRepresentationFlags.ModuleSuffix)]
  [CompilationMapping(SourceConstructFlags.Module)]
  public static class ColorValues {
    [CompilationMapping(SourceConstructFlags.Value)]
    [CompiledName("White")]
    public static Brush White {
      get {
        return Presets.White;
      }
    }
    [CompilationMapping(SourceConstructFlags.Value)]
    [CompiledName("Black")]
    public static Brush Black {
      get {
        return Presets.Black;
      }
    }
    [CompilationMapping(SourceConstructFlags.Value)]
    [CompiledName("Red")]
    public static Brush Red {
      get {
        return Presets.Red;
      }
    }
    [CompilationMapping(SourceConstructFlags.Value)]
    [CompiledName("Green")]
    public static Brush Green {
      get {
        return Presets.Green;
      }
    }
    [CompilationMapping(SourceConstructFlags.Value)]
    [CompiledName("Blue")]
    public static Brush Blue {
      get {
        return Presets.Blue;
      }
    }
    [CompilationMapping(SourceConstructFlags.Value)]
    [CompiledName("Gray")]
    public static Brush Gray {
      get {
        return Presets.Gray;
      }
    }
    [CompilationMapping(SourceConstructFlags.Value)]
    [CompiledName("LightGray")]
    public static Brush LightGray {
      get {
        return Presets.LightGray;
      }
    }
    [CompilationMapping(SourceConstructFlags.Value)]
    [CompiledName("Background")]
    public static Brush Background {
      get {
        return Presets.Background;
      }
    }
  }
  /// <summary>
  /// Orders and compares brushes by their minX, minY, maxX and maxY fields. The Unit parameter of
  /// each method is not read.
  /// </summary>
  internal static class ColorComparer {
    /// <summary>
    /// Orders by minY, then maxX, then maxY, and returns at the first field that differs. minX
    /// takes no part, so two brushes that differ only in minX compare as 0. Example: minY 0.2
    /// against 0.5 gives -1 at once. With equal minY, maxX 0.9 against 0.4 gives 1.
    /// </summary>
    internal static int Compare(Brush left, Brush right, Unit unit) {
      int first;
      IComparer comparer = LanguagePrimitives.GenericComparer;
      double leftValue = left.minY;
      double rightValue = right.minY;
      int firstComparison;
      // The three ordered tests cover every pair of ordinary doubles. They all fail only when one
      // side is NaN, and the else branch then hands the pair to F# generic comparison.
      if (leftValue < rightValue) {
        firstComparison = -1;
      }
      else if (leftValue > rightValue) {
        firstComparison = 1;
      }
      else if (leftValue == rightValue) {
        firstComparison = 0;
      }
      else {
        firstComparison = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, leftValue, rightValue);
      }
      first = firstComparison;
      // A nonzero result settles the order; the next field is read only on a tie.
      if (first < 0) {
        return first;
      }
      if (first > 0) {
        return first;
      }
      comparer = LanguagePrimitives.GenericComparer;
      leftValue = left.maxX;
      rightValue = right.maxX;
      int secondComparison;
      if (leftValue < rightValue) {
        secondComparison = -1;
      }
      else if (leftValue > rightValue) {
        secondComparison = 1;
      }
      else if (leftValue == rightValue) {
        secondComparison = 0;
      }
      else {
        secondComparison = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, leftValue, rightValue);
      }
      int second = secondComparison;
      if (second < 0) {
        return second;
      }
      if (second > 0) {
        return second;
      }
      // This is the last field, so its result, including the NaN fallback, is returned directly.
      comparer = LanguagePrimitives.GenericComparer;
      leftValue = left.maxY;
      rightValue = right.maxY;
      if (leftValue < rightValue) {
        return -1;
      }
      if (leftValue > rightValue) {
        return 1;
      }
      if (leftValue == rightValue) {
        return 0;
      }
      return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, leftValue, rightValue);
    }
    /// <summary>
    /// Uses the same field order as Compare, but NaN pairs go to the caller's comparer instead of
    /// LanguagePrimitives.GenericComparer, so the caller decides how NaN sorts.
    /// </summary>
    internal static int CompareWithComparer(IComparer comparer, Brush left, Brush right, Unit unit) {
      int first;
      double leftValue = left.minY;
      double rightValue = right.minY;
      int firstComparison;
      if (leftValue < rightValue) {
        firstComparison = -1;
      }
      else if (leftValue > rightValue) {
        firstComparison = 1;
      }
      else if (leftValue == rightValue) {
        firstComparison = 0;
      }
      else {
        firstComparison = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, leftValue, rightValue);
      }
      first = firstComparison;
      if (first < 0) {
        return first;
      }
      if (first > 0) {
        return first;
      }
      leftValue = left.maxX;
      rightValue = right.maxX;
      int secondComparison;
      if (leftValue < rightValue) {
        secondComparison = -1;
      }
      else if (leftValue > rightValue) {
        secondComparison = 1;
      }
      else if (leftValue == rightValue) {
        secondComparison = 0;
      }
      else {
        secondComparison = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, leftValue, rightValue);
      }
      int second = secondComparison;
      if (second < 0) {
        return second;
      }
      if (second > 0) {
        return second;
      }
      leftValue = left.maxY;
      rightValue = right.maxY;
      if (leftValue < rightValue) {
        return -1;
      }
      if (leftValue > rightValue) {
        return 1;
      }
      if (leftValue == rightValue) {
        return 0;
      }
      return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, leftValue, rightValue);
    }
    /// <summary>
    /// Tests equality of all four fields, minX, minY, maxX and maxY, and stops at the first
    /// mismatch. Unlike ==, a NaN field equals a NaN field: leftValue != leftValue is true only for
    /// NaN, and the result is then whether rightValue is NaN too. Example: NaN against NaN gives
    /// true, NaN against 0.5 gives false, and 0.5 against 0.5 gives true.
    /// </summary>
    internal static bool AreEqual(Brush left, Brush right, Unit unit) {
      double leftValue = left.minX;
      double rightValue = right.minX;
      bool redEqual;
      if (leftValue == rightValue) {
        redEqual = true;
      }
      else if (leftValue != leftValue) {
        redEqual = !(rightValue == rightValue);
      }
      else {
        redEqual = false;
      }
      if (redEqual) {
        leftValue = left.minY;
        rightValue = right.minY;
        bool greenEqual;
        if (leftValue == rightValue) {
          greenEqual = true;
        }
        else if (leftValue != leftValue) {
          greenEqual = !(rightValue == rightValue);
        }
        else {
          greenEqual = false;
        }
        if (greenEqual) {
          leftValue = left.maxX;
          rightValue = right.maxX;
          bool blueEqual;
          if (leftValue == rightValue) {
            blueEqual = true;
          }
          else if (leftValue != leftValue) {
            blueEqual = !(rightValue == rightValue);
          }
          else {
            blueEqual = false;
          }
          if (blueEqual) {
            leftValue = left.maxY;
            rightValue = right.maxY;
            if (leftValue == rightValue) {
              return true;
            }
            if (leftValue != leftValue) {
              return !(rightValue == rightValue);
            }
            return false;
          }
          return false;
        }
        return false;
      }
      return false;
    }
  }
  /// <summary>
  /// Shared presets and XML readers, built once by the static constructor before the first access
  /// to any member. The readonly fields are not reassigned after that.
  /// </summary>
  internal static class Presets {
    [CompiledName("White")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Brush White;
    [CompiledName("Black")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Brush Black;
    [CompiledName("Red")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Brush Red;
    [CompiledName("Green")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Brush Green;
    [CompiledName("Blue")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Brush Blue;
    [CompiledName("Gray")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Brush Gray;
    [CompiledName("LightGray")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Brush LightGray;
    [CompiledName("Background")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly Brush Background;
    [CompiledName("Solid")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly DashStyle SolidDashStyle;
    [CompiledName("Dot")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly DashStyle DotDashStyle;
    [CompiledName("Solid")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly HatchStyle SolidFill;
    [CompiledName("ReadInt")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<XmlReader, ParseResult<int>> ReadInt;
    [CompiledName("ReadInt64")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<XmlReader, ParseResult<long>> ReadInt64;
    [CompiledName("ReadDouble")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<XmlReader, ParseResult<double>> ReadDouble;
    [CompiledName("ReadRectContents")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<XmlReader, ParseResult<Box>> ReadRectContents;
    [CompiledName("ReadRect")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<XmlReader, ParseResult<Box>> ReadRect;
    [CompiledName("ReadPointContents")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<XmlReader, ParseResult<Point>> ReadPointContents;
    [CompiledName("ReadPoint")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<XmlReader, ParseResult<Point>> ReadPoint;
    [CompiledName("ReadSizeContents")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<XmlReader, ParseResult<PageSize>> ReadSizeContents;
    [CompiledName("ReadSize")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<XmlReader, ParseResult<PageSize>> ReadSize;
    [CompiledName("ReadColor")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<XmlReader, ParseResult<Brush>> ReadColor;
    [CompiledName("ReadOptionColor")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<XmlReader, ParseResult<FSharpOption<Brush>>> ReadOptionColor;
    [CompiledName("ReadOptionDoubles")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<XmlReader, ParseResult<FSharpOption<FSharpList<double>>>> ReadOptionDoubles;
    [CompiledName("ReadDashStyle")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<XmlReader, ParseResult<DashStyle>> ReadDashStyle;
    [CompiledName("ReadLegacyDashStyle")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<XmlReader, ParseResult<DashStyle>> ReadLegacyDashStyle;
    [CompiledName("ReadHatchStyle")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<XmlReader, ParseResult<HatchStyle>> ReadHatchStyle;
    [CompiledName("ReadLegacyHatchStyle")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<XmlReader, ParseResult<HatchStyle>> ReadLegacyHatchStyle;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static int ReadCount;
    /// <summary>
    /// Brush components are given in the 0 to 1 range. Byte-style values are scaled by dividing by
    /// 255, so Gray's 128 becomes about 0.502 and LightGray's 211 about 0.827.
    /// </summary>
    static Presets() {
      White = new Brush(1.0, 1.0, 1.0, 1.0);
      Black = new Brush(0.0, 0.0, 0.0, 1.0);
      Red = new Brush(1.0, 0.0, 0.0, 1.0);
      Green = new Brush(0.0, 1.0, 0.0, 1.0);
      Blue = new Brush(0.0, 0.0, 1.0, 1.0);
      Gray = new Brush(128.0 / 255.0, 128.0 / 255.0, 128.0 / 255.0, 1.0);
      LightGray = new Brush(211.0 / 255.0, 211.0 / 255.0, 211.0 / 255.0, 1.0);
      Background = new Brush(227.0 / 255.0, 240.0 / 255.0, 251.0 / 255.0, 1.0);
      // The solid style has an empty dash pattern, and the dotted one repeats the pattern 3, 3.
      // WriteDashStyle writes these pattern arrays out as item elements.
      SolidDashStyle = new DashStyle(Array.Empty<int>());
      DotDashStyle = new DashStyle(new int[]{ 3, 3 });
      SolidFill = new HatchStyle(null);
      // Number readers: XmlParser.Map applies the given value parser to the text that
      // XmlParser.Text reads.
      ReadInt = XmlParser.Map<string, int>(ValueReaders.Int32Parser.Instance, XmlParser.Text);
      ReadInt64 = XmlParser.Map<string, long>(ValueReaders.Int64Parser.Instance, XmlParser.Text);
      ReadDouble = XmlParser.Map<string, double>(ValueReaders.DoubleParser.Instance, XmlParser.Text);
      // The contents readers are built with XmlDefaults.Default.Delay from factory instances.
      // ReadRect, ReadPoint and ReadSize wrap ValueReaders' contents readers, not the fields set
      // just above, in the rectangle, point and size elements.
      ReadRectContents = XmlDefaults.Default.Delay<Box>(ValueReaders.RectContentsReaderFactory.Instance);
      ReadRect = XmlParser.Element<Box>("rectangle", ValueReaders.ReadRectContents);
      ReadPointContents = XmlDefaults.Default.Delay<Point>(ValueReaders.PointContentsReaderFactory.Instance);
      ReadPoint = XmlParser.Element<Point>("point", ValueReaders.ReadPointContents);
      ReadSizeContents = XmlDefaults.Default.Delay<PageSize>(ValueReaders.SizeContentsReaderFactory.Instance);
      ReadSize = XmlParser.Element<PageSize>("size", ValueReaders.ReadSizeContents);
      ReadColor = XmlParser.Element<Brush>("color", XmlDefaults.Default.Delay<Brush>(ValueReaders.ColorReaderFactory.Instance));
      // Joins, with the +++ combinator, a reader for a no-color element and a reader for a color
      // element; both produce an optional brush.
      ReadOptionColor = XmlCombinators.op_PlusPlusPlus<FSharpOption<Brush>>(XmlParser.Element<FSharpOption<Brush>>("no-color", XmlDefaults.Default.Delay<FSharpOption<Brush>>(ValueReaders.OptionColorNoneReader.Instance)), XmlParser.Element<FSharpOption<Brush>>("color", XmlDefaults.Default.Delay<FSharpOption<Brush>>(ValueReaders.OptionColorReaderFactory.Instance)));
      ReadOptionDoubles = ValueReaders.ReadOptionItems<double>(ValueReaders.DoubleConverter.Instance);
      // Reads a dash element holding zero or more item elements, converts each item's text to an
      // int, and then maps the int list to a DashStyle. This is the counterpart of WriteDashStyle.
      ReadDashStyle = XmlParser.Map<FSharpList<int>, DashStyle>(ValueReaders.IntListToDashStyle.Instance, XmlParser.Element<FSharpList<int>>("dash", XmlParser.Many<int>(XmlParser.Element<int>("item", XmlParser.Map<string, int>(ValueReaders.Int32Converter.Instance, XmlParser.Text)))));
      // The legacy readers use the dash-style and hatch-style element names, which differ from the
      // dash and hatch names that ReadDashStyle and ReadHatchStyle read.
      ReadLegacyDashStyle = XmlParser.Element<DashStyle>("dash-style", XmlDefaults.Default.Delay<DashStyle>(ValueReaders.DashStyleReaderFactory.Instance));
      ReadHatchStyle = XmlParser.Element<HatchStyle>("hatch", XmlDefaults.Default.Delay<HatchStyle>(ValueReaders.HatchStyleReaderFactory.Instance));
      ReadLegacyHatchStyle = XmlParser.Element<HatchStyle>("hatch-style", XmlDefaults.Default.Delay<HatchStyle>(ValueReaders.LegacyHatchStyleReaderFactory.Instance));
    }
  }
  /// <summary>
  /// Advances an enumerator until the matcher pairs the cursor with some context, and stops there.
  /// </summary>
  internal static class NodeFinder {
    /// <summary>
    /// Items that are not a Context are skipped. A context whose tag is an XmlElement is kept only
    /// if owner.A(OwnerHandle.a, ...) holds for its notifier's owner; tags of other types skip this
    /// test. The method returns at the first context for which TryPair succeeds, leaving the
    /// enumerator on that item. If nothing matches, the enumerator ends exhausted and no result
    /// signals the failure.
    /// </summary>
    internal static void FindMatchingNode<TState, TItem>(Matcher<TState> matcher, Cursor cursor, IEnumerator<TItem> items) where TState : IChangeContext {
      while (items.MoveNext()) {
        // Current is boxed to object so that the as-cast to Context works for any TItem, value
        // types included.
        object current = items.Current;
        Context context = current as Context;
        if (context == null) {
          continue;
        }
        Tag tag = context.GetTag();
        App.Contracts.XmlElement element = (object)tag as App.Contracts.XmlElement;
        if (element != null) {
          OwnerHandle owner = element.GetNotifier().Owner();
          OwnerHandle expected = OwnerHandle.a;
          if (!owner.A(expected, LanguagePrimitives.GenericEqualityComparer)) {
            continue;
          }
        }
        // TryPair decides the match, and no later item is visited after a success.
        if (matcher.TryPair(cursor, context)) {
          return;
        }
      }
    }
  }
}
