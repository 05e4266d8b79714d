/*
 * Builds an F# function producing Eventive actions from result data and values, and writes a
 * paragraph link into an HTML report.
 */
using System;
using System.IO;
using System.Collections.Concurrent;
using System.Web;

using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Collections;

using Simulation.Qualeto;
using Simulation.Qualeto.Experiments;
using Simulation.Qualeto.Results;

namespace App.Reporting
{
    internal static class HtmlReportHelpers
    {
        internal static FSharpFunc<T, Eventive<Unit>> BuildResultsWriter<T>(FSharpOption<string[]>[] data, ResultValue<string>[] values)
        {
            return new ResultsWriterFunc<T>(data, values);
        }

        internal static void WriteHtmlLink(TextWriter writer, string filename, string text)
        {
            writer.Write("<p>");
            // Only the file name is kept and percent-encoded, so "out/a b.html" becomes href
            // "a%20b.html", relative to the report.
            writer.Write("<a href=\"" + Uri.EscapeDataString(Path.GetFileName(filename)) + "\" >");
            // Link text is HTML-encoded so markup characters show literally.
            writer.Write(HttpUtility.HtmlEncode(text));
            writer.Write("</a>");
            writer.WriteLine("</p>");
        }
    }
}
