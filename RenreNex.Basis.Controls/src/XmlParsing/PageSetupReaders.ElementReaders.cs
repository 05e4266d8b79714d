/*
 * Defines two element readers for page setup XML: one reads an orientation element's text and
 * converts it, and the other reads a page-format element with a parser wrapped by
 * XmlDefaults.Default.Delay.
 */
using App.Contracts;
using System.Xml;
using Microsoft.FSharp.Core;

namespace XmlParsing;

internal static partial class PageSetupReaders
{
    /// <summary>
    /// Matches the element named orientation, takes its text content and maps that string through
    /// UnitParser to get an Orientation.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<XmlReader, ParseResult<Orientation>> OrientationReader =
        XmlParser.Element<Orientation>("orientation", XmlParser.Map<string, Orientation>(PageLayoutModule.UnitParser.Instance, XmlParser.Text));

    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<XmlReader, ParseResult<PageFormat>> PageFormatReader =
        XmlParser.Element<PageFormat>("page-format", XmlDefaults.Default.Delay<PageFormat>(PageLayoutModule.PageLayoutParser.Instance));

    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static int Revision = 0;
}
