/*
 * Builds XML readers, as F# function values from an XmlReader to a ParseResult, for integers,
 * doubles, boxes, points, page sizes, brushes, optional item lists, and dash and hatch styles. The
 * public properties hand out the readers held in Presets. ReadOptionItems composes its reader here
 * from XmlParser and XmlCombinators. The nested sealed FSharpFunc subclasses supply the text
 * conversions, factories, setters and builders used to compose readers. Each composite value is
 * read by a factory that creates one FSharpRef<double> cell per field and gives each child element
 * a setter that writes its parsed double into that cell. It then binds to a builder that reads all
 * the cells and returns the finished value, with null standing for F# None.
 */
using System.Xml;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using App.Contracts;

namespace XmlParsing
{
    /* Reading XML data */

    public static class ValueReaders
    {
        /// Read the element contents.
        public static FSharpFunc<XmlReader, ParseResult<int>> ReadInt => Presets.ReadInt;

        /// Read the element contents.
        public static FSharpFunc<XmlReader, ParseResult<long>> ReadInt64 => Presets.ReadInt64;

        /// Read the element contents.
        public static FSharpFunc<XmlReader, ParseResult<double>> ReadDouble => Presets.ReadDouble;

        /// Read rectangle contents.
        public static FSharpFunc<XmlReader, ParseResult<Box>> ReadRectContents => Presets.ReadRectContents;

        /// Read a rectangle.
        public static FSharpFunc<XmlReader, ParseResult<Box>> ReadRect => Presets.ReadRect;

        /// Read point contents.
        public static FSharpFunc<XmlReader, ParseResult<Point>> ReadPointContents => Presets.ReadPointContents;

        /// Read a point.
        public static FSharpFunc<XmlReader, ParseResult<Point>> ReadPoint => Presets.ReadPoint;

        /// Read size contents.
        public static FSharpFunc<XmlReader, ParseResult<PageSize>> ReadSizeContents => Presets.ReadSizeContents;

        /// Read a size.
        public static FSharpFunc<XmlReader, ParseResult<PageSize>> ReadSize => Presets.ReadSize;

        /// Read a color.
        public static FSharpFunc<XmlReader, ParseResult<Brush>> ReadColor => Presets.ReadColor;

        /// Read an optional color.
        public static FSharpFunc<XmlReader, ParseResult<FSharpOption<Brush>>> ReadOptionColor => Presets.ReadOptionColor;

        /// Read some items.
        public static FSharpFunc<XmlReader, ParseResult<FSharpOption<FSharpList<T>>>> ReadOptionItems<T>(FSharpFunc<string, T> readItem)
        {
            // The no-items branch: Delay is given EmptyOptionListReader, a function from unit to a
            // reader, and that reader returns null, the runtime form of F# None, so a no-items
            // element yields no list at all.
            var p = XmlParser.Element<FSharpOption<FSharpList<T>>>("no-items",
                XmlDefaults.Default.Delay<FSharpOption<FSharpList<T>>>(EmptyOptionListReader<T>.Instance));
            // The items branch: the text of each item child is passed through readItem, Many
            // collects the converted values into an F# list, and ListToOption wraps whatever list
            // Many returns in Some. An empty list is included, so it gives Some of an empty list
            // rather than None.
            var q = XmlParser.Map<FSharpList<T>, FSharpOption<FSharpList<T>>>(ListToOption<T>.Instance,
                XmlParser.Element<FSharpList<T>>("items",
                    XmlParser.Many<T>(XmlParser.Element<T>("item", XmlParser.Map<string, T>(readItem, XmlParser.Text)))));
            // The two branches are joined with op_PlusPlusPlus, the same combinator the record
            // readers below use to join their field readers. The no-items branch gives None and
            // the items branch gives Some list.
            return XmlCombinators.op_PlusPlusPlus<FSharpOption<FSharpList<T>>>(p, q);
        }

        /// Read the list of numbers.
        public static FSharpFunc<XmlReader, ParseResult<FSharpOption<FSharpList<double>>>> ReadOptionDoubles => Presets.ReadOptionDoubles;

        /// Read a dash style (a sequence of segments).
        public static FSharpFunc<XmlReader, ParseResult<DashStyle>> ReadDashStyle => Presets.ReadDashStyle;

        /// Read the dash style legacy style (a sequence of numbers).
        public static FSharpFunc<XmlReader, ParseResult<DashStyle>> ReadLegacyDashStyle => Presets.ReadLegacyDashStyle;

        /// Read the hatch style.
        public static FSharpFunc<XmlReader, ParseResult<HatchStyle>> ReadHatchStyle => Presets.ReadHatchStyle;

        /// Read the hatch style legacy.
        public static FSharpFunc<XmlReader, ParseResult<HatchStyle>> ReadLegacyHatchStyle => Presets.ReadLegacyHatchStyle;

        /// <summary>
        /// Wraps XmlConvert.ToInt32 as an F# function. The conversion is culture-independent, so
        /// "1,000" throws a FormatException and 2147483648, one above Int32.MaxValue, throws an
        /// OverflowException instead of wrapping around.
        /// </summary>
        internal sealed class Int32Parser : FSharpFunc<string, int>
        {
            internal Int32Parser()
            {
            }

            public override int Invoke(string text)
            {
                return XmlConvert.ToInt32(text);
            }

            /// <summary>
            /// The function keeps no state, so one shared instance can serve every reader that
            /// needs it.
            /// </summary>
            internal static readonly Int32Parser Instance = new Int32Parser();
        }

        /// <summary>
        /// Same conversion for 64-bit integers via XmlConvert.ToInt64. For example,
        /// 9223372036854775808 exceeds Int64.MaxValue and throws an OverflowException.
        /// </summary>
        internal sealed class Int64Parser : FSharpFunc<string, long>
        {
            internal Int64Parser()
            {
            }

            public override long Invoke(string text)
            {
                return XmlConvert.ToInt64(text);
            }

            internal static readonly Int64Parser Instance = new Int64Parser();
        }

        internal sealed class DoubleParser : FSharpFunc<string, double>
        {
            internal DoubleParser()
            {
            }

            public override double Invoke(string text)
            {
                return XmlConvert.ToDouble(text);
            }

            internal static readonly DoubleParser Instance = new DoubleParser();
        }

        /// <summary>
        /// Invoked with unit, it produces a reader for the children of a rectangle element: x, y,
        /// width and height, each read as a double.
        /// </summary>
        internal sealed class RectContentsReaderFactory : FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<Box>>>
        {
            internal RectContentsReaderFactory()
            {
            }

            public override FSharpFunc<XmlReader, ParseResult<Box>> Invoke(Unit unit)
            {
                // Fresh cells are made on every Invoke, so readers from separate calls never share
                // field values. If the builder reads a cell whose setter never ran, it sees the
                // initial 0.
                var x = new FSharpRef<double>(0d);
                var y = new FSharpRef<double>(0d);
                var width = new FSharpRef<double>(0d);
                var height = new FSharpRef<double>(0d);

                // Each child element is parsed with ReadDouble and passed to its setter. The Unit
                // result carries nothing, so the values travel only through the cells. The four
                // element readers are nested left to right, ((x, y), width), height, into one Unit
                // reader.
                var fields = XmlCombinators.op_PlusPlusPlus<Unit>(
                    XmlCombinators.op_PlusPlusPlus<Unit>(
                        XmlCombinators.op_PlusPlusPlus<Unit>(
                            XmlParser.Element<Unit>("x", XmlParser.Map<double, Unit>(new RectXSetter(x), ReadDouble)),
                            XmlParser.Element<Unit>("y", XmlParser.Map<double, Unit>(new RectYSetter(y), ReadDouble))),
                        XmlParser.Element<Unit>("width", XmlParser.Map<double, Unit>(new RectWidthSetter(width), ReadDouble))),
                    XmlParser.Element<Unit>("height", XmlParser.Map<double, Unit>(new RectHeightSetter(height), ReadDouble)));

                // Contents applies the field reader to the element's children. Bind then passes
                // the Unit result to RectBuilder, which reads the cells when it is invoked, after
                // the setters have written them.
                return XmlDefaults.Default.Bind<Unit, Box>(XmlParser.Contents(fields), new RectBuilder(x, y, width, height));
            }

            /// <summary>
            /// Stateless apart from what each Invoke creates, so a single instance is shared.
            /// </summary>
            internal static readonly RectContentsReaderFactory Instance = new RectContentsReaderFactory();
        }

        /// <summary>
        /// Stores a parsed x in the cell that RectBuilder later reads. It returns null, which is
        /// how F# unit is represented at run time.
        /// </summary>
        internal sealed class RectXSetter : FSharpFunc<double, Unit>
        {
            /// <summary>
            /// The cell created by RectContentsReaderFactory and also held by RectBuilder.X; writes
            /// here are what the Box picks up.
            /// </summary>
            public FSharpRef<double> Target;

            internal RectXSetter(FSharpRef<double> target)
            {
                Target = target;
            }

            public override Unit Invoke(double value)
            {
                Target.Value = value;
                return null;
            }
        }

        /// <summary>
        /// Stores a parsed y in the cell shared with RectBuilder.Y.
        /// </summary>
        internal sealed class RectYSetter : FSharpFunc<double, Unit>
        {
            public FSharpRef<double> Target;

            internal RectYSetter(FSharpRef<double> target)
            {
                Target = target;
            }

            public override Unit Invoke(double value)
            {
                Target.Value = value;
                return null;
            }
        }

        /// <summary>
        /// Stores a parsed width in the cell shared with RectBuilder.Width.
        /// </summary>
        internal sealed class RectWidthSetter : FSharpFunc<double, Unit>
        {
            public FSharpRef<double> Target;

            internal RectWidthSetter(FSharpRef<double> target)
            {
                Target = target;
            }

            public override Unit Invoke(double value)
            {
                Target.Value = value;
                return null;
            }
        }

        /// <summary>
        /// Stores a parsed height in the cell shared with RectBuilder.Height.
        /// </summary>
        internal sealed class RectHeightSetter : FSharpFunc<double, Unit>
        {
            public FSharpRef<double> Target;

            internal RectHeightSetter(FSharpRef<double> target)
            {
                Target = target;
            }

            public override Unit Invoke(double value)
            {
                Target.Value = value;
                return null;
            }
        }

        /// <summary>
        /// Continuation for Bind that turns the four filled cells into a Box. It holds the same
        /// FSharpRef objects the setters write to, so it must be built from the cells created in
        /// the same factory Invoke.
        /// </summary>
        internal sealed class RectBuilder : FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<Box>>>
        {
            public FSharpRef<double> X;
            public FSharpRef<double> Y;
            public FSharpRef<double> Width;
            public FSharpRef<double> Height;

            internal RectBuilder(FSharpRef<double> x, FSharpRef<double> y, FSharpRef<double> width, FSharpRef<double> height)
            {
                X = x;
                Y = y;
                Width = width;
                Height = height;
            }

            public override FSharpFunc<XmlReader, ParseResult<Box>> Invoke(Unit unit)
            {
                // Values are read here and not in the constructor. For example, children x=10,
                // y=20, width=30 and height=40 give Box(10, 20, 30, 40), even though all four
                // cells held 0 when the builder was created.
                return XmlDefaults.Default.Return<Box>(new Box(X.Value, Y.Value, Width.Value, Height.Value));
            }
        }

        /// <summary>
        /// Same cell-and-builder pattern as the rectangle reader, with only x and y children,
        /// producing a Point.
        /// </summary>
        internal sealed class PointContentsReaderFactory : FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<Point>>>
        {
            internal PointContentsReaderFactory()
            {
            }

            public override FSharpFunc<XmlReader, ParseResult<Point>> Invoke(Unit unit)
            {
                // New cells per Invoke. An x or y whose setter never runs stays 0 in the Point.
                var x = new FSharpRef<double>(0d);
                var y = new FSharpRef<double>(0d);

                // The x and y element readers are joined into one Unit reader whose only effect is
                // writing the two cells.
                var fields = XmlCombinators.op_PlusPlusPlus<Unit>(
                    XmlParser.Element<Unit>("x", XmlParser.Map<double, Unit>(new PointXSetter(x), ReadDouble)),
                    XmlParser.Element<Unit>("y", XmlParser.Map<double, Unit>(new PointYSetter(y), ReadDouble)));

                // PointBuilder reads both cells only after Contents has run the field reader over
                // the element's children.
                return XmlDefaults.Default.Bind<Unit, Point>(XmlParser.Contents(fields), new PointBuilder(x, y));
            }

            internal static readonly PointContentsReaderFactory Instance = new PointContentsReaderFactory();
        }

        /// <summary>
        /// Stores a parsed x in the cell PointBuilder.X reads, returning null as the runtime form
        /// of unit.
        /// </summary>
        internal sealed class PointXSetter : FSharpFunc<double, Unit>
        {
            public FSharpRef<double> Target;

            internal PointXSetter(FSharpRef<double> target)
            {
                Target = target;
            }

            public override Unit Invoke(double value)
            {
                Target.Value = value;
                return null;
            }
        }

        /// <summary>
        /// Stores a parsed y in the cell PointBuilder.Y reads.
        /// </summary>
        internal sealed class PointYSetter : FSharpFunc<double, Unit>
        {
            public FSharpRef<double> Target;

            internal PointYSetter(FSharpRef<double> target)
            {
                Target = target;
            }

            public override Unit Invoke(double value)
            {
                Target.Value = value;
                return null;
            }
        }

        /// <summary>
        /// Continuation for Bind that turns the x and y cells into a Point.
        /// </summary>
        internal sealed class PointBuilder : FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<Point>>>
        {
            public FSharpRef<double> X;
            public FSharpRef<double> Y;

            internal PointBuilder(FSharpRef<double> x, FSharpRef<double> y)
            {
                X = x;
                Y = y;
            }

            public override FSharpFunc<XmlReader, ParseResult<Point>> Invoke(Unit unit)
            {
                // For example, x=3.5 and y=-2 give Point(3.5, -2). The cells are read at this
                // moment, after the setters have run.
                return XmlDefaults.Default.Return<Point>(new Point(X.Value, Y.Value));
            }
        }

        /// <summary>
        /// Same pattern for a PageSize, read from width and height children.
        /// </summary>
        internal sealed class SizeContentsReaderFactory : FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<PageSize>>>
        {
            internal SizeContentsReaderFactory()
            {
            }

            public override FSharpFunc<XmlReader, ParseResult<PageSize>> Invoke(Unit unit)
            {
                // Fresh cells per Invoke, starting at 0.
                var width = new FSharpRef<double>(0d);
                var height = new FSharpRef<double>(0d);

                // Width is read before height in the combined field reader. Each value reaches the
                // result only through its cell.
                var fields = XmlCombinators.op_PlusPlusPlus<Unit>(
                    XmlParser.Element<Unit>("width", XmlParser.Map<double, Unit>(new SizeWidthSetter(width), ReadDouble)),
                    XmlParser.Element<Unit>("height", XmlParser.Map<double, Unit>(new SizeHeightSetter(height), ReadDouble)));

                // SizeBuilder reads the two cells once the children have been parsed.
                return XmlDefaults.Default.Bind<Unit, PageSize>(XmlParser.Contents(fields), new SizeBuilder(width, height));
            }

            internal static readonly SizeContentsReaderFactory Instance = new SizeContentsReaderFactory();
        }

        /// <summary>
        /// Stores a parsed width in the cell SizeBuilder.Width reads.
        /// </summary>
        internal sealed class SizeWidthSetter : FSharpFunc<double, Unit>
        {
            public FSharpRef<double> Target;

            internal SizeWidthSetter(FSharpRef<double> target)
            {
                Target = target;
            }

            public override Unit Invoke(double value)
            {
                Target.Value = value;
                return null;
            }
        }

        /// <summary>
        /// Stores a parsed height in the cell SizeBuilder.Height reads.
        /// </summary>
        internal sealed class SizeHeightSetter : FSharpFunc<double, Unit>
        {
            public FSharpRef<double> Target;

            internal SizeHeightSetter(FSharpRef<double> target)
            {
                Target = target;
            }

            public override Unit Invoke(double value)
            {
                Target.Value = value;
                return null;
            }
        }

        /// <summary>
        /// Continuation for Bind that turns the width and height cells into a PageSize.
        /// </summary>
        internal sealed class SizeBuilder : FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<PageSize>>>
        {
            public FSharpRef<double> Width;
            public FSharpRef<double> Height;

            internal SizeBuilder(FSharpRef<double> width, FSharpRef<double> height)
            {
                Width = width;
                Height = height;
            }

            public override FSharpFunc<XmlReader, ParseResult<PageSize>> Invoke(Unit unit)
            {
                // For example, width 595 and height 842 give PageSize(595, 842). The argument
                // order is width, then height.
                return XmlDefaults.Default.Return<PageSize>(new PageSize(Width.Value, Height.Value));
            }
        }

        /// <summary>
        /// Reads a Brush from r, g, b and a children, each parsed as a double with no range check
        /// here, using the same cell-and-builder pattern.
        /// </summary>
        internal sealed class ColorReaderFactory : FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<Brush>>>
        {
            internal ColorReaderFactory()
            {
            }

            public override FSharpFunc<XmlReader, ParseResult<Brush>> Invoke(Unit unit)
            {
                // One cell per channel, created fresh on every Invoke and starting at 0.
                var r = new FSharpRef<double>(0d);
                var g = new FSharpRef<double>(0d);
                var b = new FSharpRef<double>(0d);
                var a = new FSharpRef<double>(0d);

                // The four channel readers are nested as ((r, g), b), a into a single Unit reader
                // that only fills the cells.
                var fields = XmlCombinators.op_PlusPlusPlus<Unit>(
                    XmlCombinators.op_PlusPlusPlus<Unit>(
                        XmlCombinators.op_PlusPlusPlus<Unit>(
                            XmlParser.Element<Unit>("r", XmlParser.Map<double, Unit>(new ColorRSetter(r), ReadDouble)),
                            XmlParser.Element<Unit>("g", XmlParser.Map<double, Unit>(new ColorGSetter(g), ReadDouble))),
                        XmlParser.Element<Unit>("b", XmlParser.Map<double, Unit>(new ColorBSetter(b), ReadDouble))),
                    XmlParser.Element<Unit>("a", XmlParser.Map<double, Unit>(new ColorASetter(a), ReadDouble)));

                // ColorBuilder reads the channel cells after Contents has parsed the element's
                // children.
                return XmlDefaults.Default.Bind<Unit, Brush>(XmlParser.Contents(fields), new ColorBuilder(r, g, b, a));
            }

            internal static readonly ColorReaderFactory Instance = new ColorReaderFactory();
        }

        /// <summary>
        /// Stores a parsed r value in the cell ColorBuilder.R2 reads.
        /// </summary>
        internal sealed class ColorRSetter : FSharpFunc<double, Unit>
        {
            public FSharpRef<double> Target;

            internal ColorRSetter(FSharpRef<double> target)
            {
                Target = target;
            }

            public override Unit Invoke(double value)
            {
                Target.Value = value;
                return null;
            }
        }

        /// <summary>
        /// Stores a parsed g value in the cell ColorBuilder.G2 reads.
        /// </summary>
        internal sealed class ColorGSetter : FSharpFunc<double, Unit>
        {
            public FSharpRef<double> Target;

            internal ColorGSetter(FSharpRef<double> target)
            {
                Target = target;
            }

            public override Unit Invoke(double value)
            {
                Target.Value = value;
                return null;
            }
        }

        /// <summary>
        /// Stores a parsed b value in the cell ColorBuilder.B reads.
        /// </summary>
        internal sealed class ColorBSetter : FSharpFunc<double, Unit>
        {
            public FSharpRef<double> Target;

            internal ColorBSetter(FSharpRef<double> target)
            {
                Target = target;
            }

            public override Unit Invoke(double value)
            {
                Target.Value = value;
                return null;
            }
        }

        /// <summary>
        /// Stores a parsed a value in the cell ColorBuilder.Alpha reads.
        /// </summary>
        internal sealed class ColorASetter : FSharpFunc<double, Unit>
        {
            public FSharpRef<double> Target;

            internal ColorASetter(FSharpRef<double> target)
            {
                Target = target;
            }

            public override Unit Invoke(double value)
            {
                Target.Value = value;
                return null;
            }
        }

        /// <summary>
        /// Continuation for Bind that builds the Brush from the four channel cells.
        /// </summary>
        internal sealed class ColorBuilder : FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<Brush>>>
        {
            /// <summary>
            /// R2 and G2 hold the r and g cells passed to the constructor.
            /// </summary>
            public FSharpRef<double> R2;
            public FSharpRef<double> G2;
            public FSharpRef<double> B;
            public FSharpRef<double> Alpha;

            internal ColorBuilder(FSharpRef<double> r, FSharpRef<double> g, FSharpRef<double> b, FSharpRef<double> alpha)
            {
                R2 = r;
                G2 = g;
                B = b;
                Alpha = alpha;
            }

            public override FSharpFunc<XmlReader, ParseResult<Brush>> Invoke(Unit unit)
            {
                // Channels are passed in r, g, b, a order. For example, r=1, g=0.5, b=0 and a=1
                // give Brush(1, 0.5, 0, 1).
                return XmlDefaults.Default.Return<Brush>(new Brush(R2.Value, G2.Value, B.Value, Alpha.Value));
            }
        }

        /// <summary>
        /// Factory for the absent-colour case: its reader ignores the input content and yields
        /// None.
        /// </summary>
        internal sealed class OptionColorNoneReader : FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<FSharpOption<Brush>>>>
        {
            internal OptionColorNoneReader()
            {
            }

            public override FSharpFunc<XmlReader, ParseResult<FSharpOption<Brush>>> Invoke(Unit unit)
            {
                // null is the runtime representation of F# None for FSharpOption, so this returns
                // an empty option rather than a null Brush.
                return XmlDefaults.Default.Return<FSharpOption<Brush>>(null);
            }

            internal static readonly OptionColorNoneReader Instance = new OptionColorNoneReader();
        }

        /// <summary>
        /// Reads the same r, g, b, a children as ColorReaderFactory, but yields the Brush wrapped
        /// in Some for use where a colour is optional.
        /// </summary>
        internal sealed class OptionColorReaderFactory : FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<FSharpOption<Brush>>>>
        {
            internal OptionColorReaderFactory()
            {
            }

            public override FSharpFunc<XmlReader, ParseResult<FSharpOption<Brush>>> Invoke(Unit unit)
            {
                // Fresh channel cells per Invoke, each starting at 0.
                var r = new FSharpRef<double>(0d);
                var g = new FSharpRef<double>(0d);
                var b = new FSharpRef<double>(0d);
                var a = new FSharpRef<double>(0d);

                // Same left-nested join of the four channel readers, writing only into the cells.
                var fields = XmlCombinators.op_PlusPlusPlus<Unit>(
                    XmlCombinators.op_PlusPlusPlus<Unit>(
                        XmlCombinators.op_PlusPlusPlus<Unit>(
                            XmlParser.Element<Unit>("r", XmlParser.Map<double, Unit>(new OptionColorRSetter(r), ReadDouble)),
                            XmlParser.Element<Unit>("g", XmlParser.Map<double, Unit>(new OptionColorGSetter(g), ReadDouble))),
                        XmlParser.Element<Unit>("b", XmlParser.Map<double, Unit>(new OptionColorBSetter(b), ReadDouble))),
                    XmlParser.Element<Unit>("a", XmlParser.Map<double, Unit>(new OptionColorASetter(a), ReadDouble)));

                // The Bind result type is FSharpOption<Brush>, so the builder must wrap its Brush.
                return XmlDefaults.Default.Bind<Unit, FSharpOption<Brush>>(XmlParser.Contents(fields), new OptionColorBuilder(r, g, b, a));
            }

            internal static readonly OptionColorReaderFactory Instance = new OptionColorReaderFactory();
        }

        /// <summary>
        /// Stores a parsed r value in the cell OptionColorBuilder.R3 reads.
        /// </summary>
        internal sealed class OptionColorRSetter : FSharpFunc<double, Unit>
        {
            public FSharpRef<double> Target;

            internal OptionColorRSetter(FSharpRef<double> target)
            {
                Target = target;
            }

            public override Unit Invoke(double value)
            {
                Target.Value = value;
                return null;
            }
        }

        /// <summary>
        /// Stores a parsed g value in the cell OptionColorBuilder.G3 reads.
        /// </summary>
        internal sealed class OptionColorGSetter : FSharpFunc<double, Unit>
        {
            public FSharpRef<double> Target;

            internal OptionColorGSetter(FSharpRef<double> target)
            {
                Target = target;
            }

            public override Unit Invoke(double value)
            {
                Target.Value = value;
                return null;
            }
        }

        /// <summary>
        /// Stores a parsed b value in the cell OptionColorBuilder.B reads.
        /// </summary>
        internal sealed class OptionColorBSetter : FSharpFunc<double, Unit>
        {
            public FSharpRef<double> Target;

            internal OptionColorBSetter(FSharpRef<double> target)
            {
                Target = target;
            }

            public override Unit Invoke(double value)
            {
                Target.Value = value;
                return null;
            }
        }

        /// <summary>
        /// Stores a parsed a value in the cell OptionColorBuilder.Alpha reads.
        /// </summary>
        internal sealed class OptionColorASetter : FSharpFunc<double, Unit>
        {
            public FSharpRef<double> Target;

            internal OptionColorASetter(FSharpRef<double> target)
            {
                Target = target;
            }

            public override Unit Invoke(double value)
            {
                Target.Value = value;
                return null;
            }
        }

        /// <summary>
        /// Continuation that builds the Brush from the channel cells and wraps it as a present
        /// option.
        /// </summary>
        internal sealed class OptionColorBuilder : FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<FSharpOption<Brush>>>>
        {
            /// <summary>
            /// R3 and G3 hold the r and g cells passed to the constructor.
            /// </summary>
            public FSharpRef<double> R3;
            public FSharpRef<double> G3;
            public FSharpRef<double> B;
            public FSharpRef<double> Alpha;

            internal OptionColorBuilder(FSharpRef<double> r, FSharpRef<double> g, FSharpRef<double> b, FSharpRef<double> alpha)
            {
                R3 = r;
                G3 = g;
                B = b;
                Alpha = alpha;
            }

            public override FSharpFunc<XmlReader, ParseResult<FSharpOption<Brush>>> Invoke(Unit unit)
            {
                // Some is used explicitly so a parsed colour is never confused with the null that
                // means None.
                return XmlDefaults.Default.Return<FSharpOption<Brush>>(
                    FSharpOption<Brush>.Some(new Brush(R3.Value, G3.Value, B.Value, Alpha.Value)));
            }
        }

        /// <summary>
        /// Factory used by ReadOptionItems for the no-items element. Its reader returns None
        /// regardless of content.
        /// </summary>
        internal sealed class EmptyOptionListReader<T> : FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<FSharpOption<FSharpList<T>>>>>
        {
            internal EmptyOptionListReader()
            {
            }

            public override FSharpFunc<XmlReader, ParseResult<FSharpOption<FSharpList<T>>>> Invoke(Unit unit)
            {
                // null here is F# None of a list option, distinct from Some of an empty list.
                return XmlDefaults.Default.Return<FSharpOption<FSharpList<T>>>(null);
            }

            internal static readonly EmptyOptionListReader<T> Instance = new EmptyOptionListReader<T>();
        }

        /// <summary>
        /// Lifts a parsed list into a present option. Every list, including an empty one, becomes
        /// Some.
        /// </summary>
        internal sealed class ListToOption<T> : FSharpFunc<FSharpList<T>, FSharpOption<FSharpList<T>>>
        {
            internal ListToOption()
            {
            }

            public override FSharpOption<FSharpList<T>> Invoke(FSharpList<T> items)
            {
                return FSharpOption<FSharpList<T>>.Some(items);
            }

            internal static readonly ListToOption<T> Instance = new ListToOption<T>();
        }

        internal sealed class DoubleConverter : FSharpFunc<string, double>
        {
            internal DoubleConverter()
            {
            }

            public override double Invoke(string text)
            {
                return XmlConvert.ToDouble(text);
            }

            internal static readonly DoubleConverter Instance = new DoubleConverter();
        }

        /// <summary>
        /// Converts text to int with XmlConvert.ToInt32. Bad text throws a FormatException, and
        /// out-of-range text throws an OverflowException.
        /// </summary>
        internal sealed class Int32Converter : FSharpFunc<string, int>
        {
            internal Int32Converter()
            {
            }

            public override int Invoke(string text)
            {
                return XmlConvert.ToInt32(text);
            }

            internal static readonly Int32Converter Instance = new Int32Converter();
        }

        /// <summary>
        /// Turns a parsed F# list of integers into a DashStyle.
        /// </summary>
        internal sealed class IntListToDashStyle : FSharpFunc<FSharpList<int>, DashStyle>
        {
            internal IntListToDashStyle()
            {
            }

            public override DashStyle Invoke(FSharpList<int> items)
            {
                // SeqModule.ToArray copies the list in order, so the list [3; 1] becomes the array
                // {3, 1} passed to DashStyle.
                return new DashStyle(SeqModule.ToArray<int>(items));
            }

            internal static readonly IntListToDashStyle Instance = new IntListToDashStyle();
        }

        /// <summary>
        /// Factory whose reader reads no XML content and returns the fixed value
        /// DashStyleValues.DotDash.
        /// </summary>
        internal sealed class DashStyleReaderFactory : FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<DashStyle>>>
        {
            internal DashStyleReaderFactory()
            {
            }

            public override FSharpFunc<XmlReader, ParseResult<DashStyle>> Invoke(Unit unit)
            {
                // Return wraps the constant, so every invocation yields DotDash.
                return XmlDefaults.Default.Return<DashStyle>(DashStyleValues.DotDash);
            }

            internal static readonly DashStyleReaderFactory Instance = new DashStyleReaderFactory();
        }

        /// <summary>
        /// Factory whose reader returns a HatchStyle built from null, independent of any XML
        /// content.
        /// </summary>
        internal sealed class HatchStyleReaderFactory : FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<HatchStyle>>>
        {
            internal HatchStyleReaderFactory()
            {
            }

            public override FSharpFunc<XmlReader, ParseResult<HatchStyle>> Invoke(Unit unit)
            {
                // A new HatchStyle is created each time the factory is invoked, always with a null
                // argument.
                return XmlDefaults.Default.Return<HatchStyle>(new HatchStyle(null));
            }

            internal static readonly HatchStyleReaderFactory Instance = new HatchStyleReaderFactory();
        }

        /// <summary>
        /// Legacy counterpart of HatchStyleReaderFactory. It likewise returns a HatchStyle built
        /// from null without reading content.
        /// </summary>
        internal sealed class LegacyHatchStyleReaderFactory : FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<HatchStyle>>>
        {
            internal LegacyHatchStyleReaderFactory()
            {
            }

            public override FSharpFunc<XmlReader, ParseResult<HatchStyle>> Invoke(Unit unit)
            {
                // Same constant result as the non-legacy factory: a new HatchStyle with a null
                // argument.
                return XmlDefaults.Default.Return<HatchStyle>(new HatchStyle(null));
            }

            internal static readonly LegacyHatchStyleReaderFactory Instance = new LegacyHatchStyleReaderFactory();
        }
    }
}
