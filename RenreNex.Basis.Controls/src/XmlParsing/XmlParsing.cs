/*
 * Builds XML readers for two kinds of "op" element and for a page-format element. Each nested
 * class is one closure step in an F# parser-combinator chain: it reads one attribute and hands the
 * value to the next step. The ConfigReaders static constructor registers the "Begin" and "End"
 * readers in the element table. It publishes stage counters with Volatile.Write, and the reader
 * methods check those counters before reading the static names. A "Begin" op flows name → text →
 * append into an AppendTextOperation, an "End" op flows name → prepend into an EndMarkerOperation,
 * and PageLayoutModule collects orientation, size and imageable area into a PageFormat.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using Microsoft.FSharp.Core;
using App.Contracts;
using App.Model;

namespace XmlParsing
{
    public static class ElementChecks
    {
        /// <summary>
        /// With a non-zero marker Tag this is a plain test that returns whether node has a child
        /// called name. With Tag 0 it is an assertion: a missing child makes failwithf throw with
        /// "There is no active element &lt;name&gt;", so in that mode the method only ever returns
        /// true.
        /// </summary>
        public static bool RequireElement(Marker marker, string name, IDocumentNode node)
        {
            if (marker.Tag != 0)
            {
                return node.Children().ContainsKey(name);
            }

            if (!node.Children().ContainsKey(name))
            {
                PrintfModule.PrintFormatToStringThenFail<FSharpFunc<string, Unit>, Unit>(new PrintfFormat<FSharpFunc<string, Unit>, Unit, string, Unit, string>("There is no active element %s")).Invoke(name);
            }
            return true;
        }

        /// <summary>
        /// Mirrors RequireElement with the test inverted. A non-zero Tag returns true when the
        /// child is absent. Tag 0 throws "There is active element &lt;name&gt;" when the child is
        /// present and otherwise returns true.
        /// </summary>
        public static bool ForbidElement(Marker marker, string name, IDocumentNode node)
        {
            if (marker.Tag != 0)
            {
                return !node.Children().ContainsKey(name);
            }

            if (node.Children().ContainsKey(name))
            {
                PrintfModule.PrintFormatToStringThenFail<FSharpFunc<string, Unit>, Unit>(new PrintfFormat<FSharpFunc<string, Unit>, Unit, string, Unit, string>("There is active element %s")).Invoke(name);
            }
            return true;
        }

        /// <summary>
        /// Runs action on the named child. Under a non-zero Tag a missing child is a silent no-op.
        /// Under Tag 0 the failwithf call throws before the indexer below, so the lookup is only
        /// reached when the key exists. Children() is called anew for each check and each lookup.
        /// </summary>
        public static void InvokeOnElement(Marker marker, string name, FSharpFunc<INamedItem, Unit> action, IDocumentNode node)
        {
            if (marker.Tag != 0)
            {
                if (node.Children().ContainsKey(name))
                {
                    action.Invoke(node.Children()[name]);
                }
                return;
            }

            if (!node.Children().ContainsKey(name))
            {
                PrintfModule.PrintFormatToStringThenFail<FSharpFunc<string, Unit>, Unit>(new PrintfFormat<FSharpFunc<string, Unit>, Unit, string, Unit, string>("There is no active element %s")).Invoke(name);
            }
            action.Invoke(node.Children()[name]);

            return;
        }
    }

    /// <summary>
    /// Only Tag 1 counts as active, so every other tag value, including 0, makes IsNotActive true.
    /// </summary>
    public static class ModeChecks
    {
        public static bool IsNotActive(ElementMode mode)
        {
            return !(mode.Tag == 1);
        }

        public static bool IsActive(ElementMode mode)
        {
            return mode.Tag == 1;
        }
    }

    /// <summary>
    /// Same rule for Marker: only Tag 1 is active. ElementChecks branches on Tag 0 versus non-zero
    /// instead, so a Tag other than 0 and 1 takes the non-throwing path there yet is not active
    /// here.
    /// </summary>
    public static class ActiveChecks
    {
        public static bool IsNotActiveState(Marker marker)
        {
            return !(marker.Tag == 1);
        }

        public static bool IsActiveState(Marker marker)
        {
            return marker.Tag == 1;
        }
    }

    static class ConfigReaders
    {
        /// <summary>
        /// Order matters here. Each OperationName is written before its stage counter reaches the
        /// value that Name() and the operation closures demand (2 for Begin, 1 for End). If they
        /// run earlier, they call FailStaticInit instead of reading an unset name. Both readers are
        /// registered only after both names are published.
        /// </summary>
        static ConfigReaders()
        {
            // The table exists and InitState is 1 before any reader is registered into it.
            ElementTable.Table = new Dictionary<string, IOperationReader>();
            Volatile.Write(ref ElementTable.InitState, 1);
            AppendTextOperation.OperationName = "Begin";
            Volatile.Write(ref AppendTextOperation.InitStage, 2);
            AppendTextOperation.OperationReader = new BeginOperation();
            Volatile.Write(ref AppendTextOperation.InitStage, 3);
            EndMarkerOperation.OperationName = "End";
            Volatile.Write(ref EndMarkerOperation.InitStage, 1);
            EndMarkerOperation.OperationReader = new EndElement();
            Volatile.Write(ref EndMarkerOperation.InitStage, 2);
            ElementTable.Register(AppendTextOperation.OperationReader);
            ElementTable.Register(EndMarkerOperation.OperationReader);
            GraphSerializerSetup.InitStage = 0;
        }

        internal static int InitGuard;
        [Serializable]
        internal sealed class ElementByName : FSharpFunc<string, FSharpFunc<XmlReader, ParseResult<IOperationWriter>>>
        {
            internal ElementByName() : base() { }
            public override FSharpFunc<XmlReader, ParseResult<IOperationWriter>> Invoke(string name)
            {
                FSharpFunc<XmlReader, ParseResult<IOperationWriter>> unit = ElementTable.GetTable()[name].Parser();
                return unit;
            }

            internal static readonly ElementByName Instance = new ElementByName();
        }
        [Serializable]
        internal sealed class NameElementReader : FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<IOperationWriter>>>
        {
            internal NameElementReader() : base() { }
            public override FSharpFunc<XmlReader, ParseResult<IOperationWriter>> Invoke(Unit value)
            {
                FSharpFunc<XmlReader, ParseResult<IOperationWriter>> unit = XmlDefaults.Default.Bind<string, IOperationWriter>(XmlParser.Attribute("name"), ElementByName.Instance);
                return unit;
            }

            internal static readonly NameElementReader Instance = new NameElementReader();
        }
        [Serializable]
        internal sealed class BeginOperation : IOperationReader
        {
            string IOperationReader.Name()
            {
                // Stage 2 is set only after OperationName has been written, so below 2 the name is
                // not yet available.
                int value = Volatile.Read(ref AppendTextOperation.InitStage);
                if (value < 2) LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
                string unit = AppendTextOperation.OperationName;
                return unit;
            }

            FSharpFunc<XmlReader, ParseResult<IOperationWriter>> IOperationReader.Parser()
            {
                FSharpFunc<XmlReader, ParseResult<IOperationWriter>> unit = XmlParser.Element<IOperationWriter>("op", XmlDefaults.Default.Delay<IOperationWriter>(NamedTextReader.Instance));
                return unit;
            }
        }
        [Serializable]
        internal sealed class TextElementReader : FSharpFunc<string, FSharpFunc<XmlReader, ParseResult<IOperationWriter>>>
        {
            internal TextElementReader() : base() { }
            public override FSharpFunc<XmlReader, ParseResult<IOperationWriter>> Invoke(string name)
            {
                FSharpFunc<XmlReader, ParseResult<IOperationWriter>> unit = XmlDefaults.Default.Bind<string, IOperationWriter>(XmlParser.Attribute("text"), new AppendSetting(name));
                return unit;
            }

            internal static readonly TextElementReader Instance = new TextElementReader();
        }
        [Serializable]
        internal sealed class AppendSetting : FSharpFunc<string, FSharpFunc<XmlReader, ParseResult<IOperationWriter>>>
        {
            public string Value;
            internal AppendSetting(string value) : base() { this.Value = value; }
            public override FSharpFunc<XmlReader, ParseResult<IOperationWriter>> Invoke(string text)
            {
                FSharpFunc<XmlReader, ParseResult<IOperationWriter>> unit = XmlDefaults.Default.Bind<bool, IOperationWriter>(XmlParser.Map<string, bool>(BoolParser.Instance, XmlParser.Attribute("append")), new ScopedOperation(this.Value, text));
                return unit;
            }
        }
        [Serializable]
        internal sealed class BoolParser : FSharpFunc<string, bool>
        {
            internal BoolParser() : base() { }
            public override bool Invoke(string text)
            {
                bool unit = XmlConvert.ToBoolean(text);
                return unit;
            }

            internal static readonly BoolParser Instance = new BoolParser();
        }
        [Serializable]
        internal sealed class ScopedOperation : FSharpFunc<bool, FSharpFunc<XmlReader, ParseResult<IOperationWriter>>>
        {
            public string Scope;
            public string Value;
            internal ScopedOperation(string scope, string value) : base() { this.Scope = scope; this.Value = value; }
            public override FSharpFunc<XmlReader, ParseResult<IOperationWriter>> Invoke(bool append)
            {
                FSharpFunc<XmlReader, ParseResult<Unit>> check;
                ElementReader unit = XmlDefaults.Default;
                string scope = this.Scope;
                // Same stage-2 guard as BeginOperation.Name(), needed before comparing against
                // OperationName.
                int value = Volatile.Read(ref AppendTextOperation.InitStage);
                if (value < 2) LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
                // The name must equal "Begin" exactly, since string.Equals is ordinal and
                // case-sensitive. "begin" throws InvalidOperationException while the parser runs
                // instead of producing a parse failure.
                if (!string.Equals(scope, AppendTextOperation.OperationName))
                    throw new InvalidOperationException();
                // Zero is the builder's do-nothing step. Combining it with the delayed factory
                // makes the operation the parser's result.
                check = XmlDefaults.Default.Zero();

                // The text value, not the name, goes to SettingFactory, so the example above
                // builds AppendTextOperation("abc", true).
                return unit.Combine<IOperationWriter>(check, XmlDefaults.Default.Delay<IOperationWriter>(new SettingFactory(this.Value, append)));
            }
        }
        [Serializable]
        internal sealed class NamedTextReader : FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<IOperationWriter>>>
        {
            internal NamedTextReader() : base() { }
            public override FSharpFunc<XmlReader, ParseResult<IOperationWriter>> Invoke(Unit value)
            {
                FSharpFunc<XmlReader, ParseResult<IOperationWriter>> unit = XmlDefaults.Default.Bind<string, IOperationWriter>(XmlParser.Attribute("name"), TextElementReader.Instance);
                return unit;
            }

            internal static readonly NamedTextReader Instance = new NamedTextReader();
        }
        [Serializable]
        internal sealed class SettingFactory : FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<IOperationWriter>>>
        {
            public string Name;
            public bool Enabled;
            internal SettingFactory(string name, bool enabled) : base() { this.Name = name; Enabled = enabled; }
            public override FSharpFunc<XmlReader, ParseResult<IOperationWriter>> Invoke(Unit value)
            {
                IOperationWriter unit = new AppendTextOperation(this.Name, Enabled);
                return XmlDefaults.Default.Return<IOperationWriter>(unit);
            }
        }
        [Serializable]
        internal sealed class EndElement : IOperationReader
        {
            string IOperationReader.Name()
            {
                // The End name is written before stage 1, so stage 1 is enough here, unlike the 2
                // that Begin needs.
                int value = Volatile.Read(ref EndMarkerOperation.InitStage);
                if (value < 1) LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
                string unit = EndMarkerOperation.OperationName;
                return unit;
            }

            FSharpFunc<XmlReader, ParseResult<IOperationWriter>> IOperationReader.Parser()
            {
                FSharpFunc<XmlReader, ParseResult<IOperationWriter>> unit = XmlParser.Element<IOperationWriter>("op", XmlDefaults.Default.Delay<IOperationWriter>(ChildNameReader.Instance));
                return unit;
            }
        }
        [Serializable]
        internal sealed class PrependReader : FSharpFunc<string, FSharpFunc<XmlReader, ParseResult<IOperationWriter>>>
        {
            internal PrependReader() : base() { }
            public override FSharpFunc<XmlReader, ParseResult<IOperationWriter>> Invoke(string name)
            {
                FSharpFunc<XmlReader, ParseResult<IOperationWriter>> unit = XmlDefaults.Default.Bind<bool, IOperationWriter>(XmlParser.Map<string, bool>(FlagParser.Instance, XmlParser.Attribute("prepend")), new EndOperation(name));
                return unit;
            }

            internal static readonly PrependReader Instance = new PrependReader();
        }
        [Serializable]
        internal sealed class FlagParser : FSharpFunc<string, bool>
        {
            internal FlagParser() : base() { }
            public override bool Invoke(string text)
            {
                bool unit = XmlConvert.ToBoolean(text);
                return unit;
            }

            internal static readonly FlagParser Instance = new FlagParser();
        }
        [Serializable]
        internal sealed class EndOperation : FSharpFunc<bool, FSharpFunc<XmlReader, ParseResult<IOperationWriter>>>
        {
            public string Name;
            internal EndOperation(string name) : base() { this.Name = name; }
            public override FSharpFunc<XmlReader, ParseResult<IOperationWriter>> Invoke(bool prepend)
            {
                FSharpFunc<XmlReader, ParseResult<Unit>> check;
                ElementReader unit = XmlDefaults.Default;
                string name = this.Name;
                int value = Volatile.Read(ref EndMarkerOperation.InitStage);
                if (value < 1) LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
                // The name must be "End" exactly, otherwise InvalidOperationException is thrown
                // during parsing.
                if (!string.Equals(name, EndMarkerOperation.OperationName))
                    throw new InvalidOperationException();
                // Same Zero-then-Delay pattern as ScopedOperation, so the EndMarkerOperation
                // becomes the parser result.
                check = XmlDefaults.Default.Zero();

                return unit.Combine<IOperationWriter>(check, XmlDefaults.Default.Delay<IOperationWriter>(new EndScopeFactory(prepend)));
            }
        }
        [Serializable]
        internal sealed class ChildNameReader : FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<IOperationWriter>>>
        {
            internal ChildNameReader() : base() { }
            public override FSharpFunc<XmlReader, ParseResult<IOperationWriter>> Invoke(Unit value)
            {
                FSharpFunc<XmlReader, ParseResult<IOperationWriter>> unit = XmlDefaults.Default.Bind<string, IOperationWriter>(XmlParser.Attribute("name"), PrependReader.Instance);
                return unit;
            }

            internal static readonly ChildNameReader Instance = new ChildNameReader();
        }
        [Serializable]
        internal sealed class EndScopeFactory : FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<IOperationWriter>>>
        {
            public bool Enabled;
            internal EndScopeFactory(bool enabled) : base() { this.Enabled = enabled; }
            public override FSharpFunc<XmlReader, ParseResult<IOperationWriter>> Invoke(Unit value)
            {
                IOperationWriter unit = new EndMarkerOperation(this.Enabled);
                return XmlDefaults.Default.Return<IOperationWriter>(unit);
            }
        }
    }
}
namespace XmlParsing
{
    /// <summary>
    /// UnitReader and PageReader only expose the orientation and page-format readers held in
    /// PageSetupReaders.
    /// </summary>
    public static class PageLayoutModule
    {
        public static FSharpFunc<XmlReader, ParseResult<Orientation>> UnitReader
        {
            get => PageSetupReaders.OrientationReader;
        }

        public static FSharpFunc<XmlReader, ParseResult<PageFormat>> PageReader
        {
            get => PageSetupReaders.PageFormatReader;
        }

        [Serializable]
        internal sealed class UnitParser : FSharpFunc<string, Orientation>
        {
            internal UnitParser() : base() { }
            public override Orientation Invoke(string text)
            {
                Orientation unit = UnitConverter.Parse(text);
                return unit;
            }

            internal static readonly UnitParser Instance = new UnitParser();
        }
        [Serializable]
        internal sealed class PageLayoutParser : FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<PageFormat>>>
        {
            internal PageLayoutParser() : base() { }
            public override FSharpFunc<XmlReader, ParseResult<PageFormat>> Invoke(Unit value)
            {
                // These defaults survive whenever a child is absent. A page element with no size
                // child yields PageSize(0, 0), and one with no orientation yields Portrait. Each
                // Invoke creates fresh cells, which are shared only by the setters and the builder
                // of the parser it returns.
                var orientationRef = new FSharpRef<Orientation>(Orientation.Portrait);
                var sizeRef = new FSharpRef<PageSize>(new PageSize(0d, 0d));
                var areaRef = new FSharpRef<Box>(new Box(0d, 0d, 0d, 0d));
                // Contents runs the three alternatives on each child in any order, so a later duplicate of
                // orientation, size or imageable-area overwrites the earlier value in its cell,
                // and the last one read wins.
                FSharpFunc<XmlReader, ParseResult<PageFormat>> unit = XmlDefaults.Default.Bind<Unit, PageFormat>(
                    XmlParser.Contents(XmlCombinators.op_PlusPlusPlus<Unit>(
                        XmlCombinators.op_PlusPlusPlus<Unit>(
                            XmlParser.Map<Orientation, Unit>(new UnitSetter(orientationRef), PageLayoutModule.UnitReader),
                            XmlParser.Element<Unit>("size", XmlParser.Map<PageSize, Unit>(new SizeSetter(sizeRef), ValueReaders.ReadSizeContents))),
                        XmlParser.Element<Unit>("imageable-area", XmlParser.Map<Box, Unit>(new AreaSetter(areaRef), ValueReaders.ReadRectContents)))),
                    new PageLayoutBuilder(orientationRef, sizeRef, areaRef));
                return unit;
            }

            internal static readonly PageLayoutParser Instance = new PageLayoutParser();
        }
        [Serializable]
        internal sealed class UnitSetter : FSharpFunc<Orientation, Unit>
        {
            public FSharpRef<Orientation> Target;
            internal UnitSetter(FSharpRef<Orientation> target) : base() { this.Target = target; }
            public override Unit Invoke(Orientation value)
            {
                this.Target.contents = value;
                return null;
            }
        }
        [Serializable]
        internal sealed class SizeSetter : FSharpFunc<PageSize, Unit>
        {
            public FSharpRef<PageSize> Target;
            internal SizeSetter(FSharpRef<PageSize> target) : base() { this.Target = target; }
            public override Unit Invoke(PageSize value)
            {
                this.Target.contents = value;
                return null;
            }
        }
        [Serializable]
        internal sealed class AreaSetter : FSharpFunc<Box, Unit>
        {
            public FSharpRef<Box> Target;
            internal AreaSetter(FSharpRef<Box> target) : base() { this.Target = target; }
            public override Unit Invoke(Box value)
            {
                this.Target.contents = value;
                return null;
            }
        }
        [Serializable]
        internal sealed class PageLayoutBuilder : FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<PageFormat>>>
        {
            public FSharpRef<Orientation> Unit;
            public FSharpRef<PageSize> Size;
            public FSharpRef<Box> ImageableArea;
            internal PageLayoutBuilder(FSharpRef<Orientation> unit, FSharpRef<PageSize> size, FSharpRef<Box> imageableArea) : base() { this.Unit = unit; Size = size; ImageableArea = imageableArea; }
            public override FSharpFunc<XmlReader, ParseResult<PageFormat>> Invoke(Microsoft.FSharp.Core.Unit value)
            {
                FSharpFunc<XmlReader, ParseResult<PageFormat>> unit = XmlDefaults.Default.Return<PageFormat>(new PageFormat(this.Unit.contents, Size.contents, ImageableArea.contents));
                return unit;
            }
        }
    }
}
