using System.Windows;
using System.Windows.Controls;


using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Wpf;

namespace Charts
{
    /// <summary>
    /// Represents a palette of chart colors.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    [Microsoft.FSharp.Core.RequireQualifiedAccess]
    [Microsoft.FSharp.Core.CompilationRepresentation(Microsoft.FSharp.Core.CompilationRepresentationFlags.ModuleSuffix)]
    public static class Palette
    {
        /// <summary>
        /// Represents a default array of colors.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        [Microsoft.FSharp.Core.CompiledName("Predefined")]
        public static OxyColor[] Predefined
        {
            // Every call returns the same array instance, so a caller that writes into it changes
            // the colors for all later callers; the readonly field only stops the reference from
            // being replaced.
            get
            {
                // Colors are handed out in this order, blue, red, green, yellow, cyan, magenta, so
                // six series get distinct colors before any repeat.
                return PaletteData.Colors;
            }
        }
    }

    /// <summary>
    /// Holds the data of the palette.
    /// </summary>
    internal static class PaletteData
    {
        /// <summary>
        /// The default colors.
        /// </summary>
        internal static readonly OxyColor[] Colors = new OxyColor[]
        {
            OxyColor.FromRgb(0, 0, 255),
            OxyColor.FromRgb(255, 0, 0),
            OxyColor.FromRgb(0, 128, 0),
            OxyColor.FromRgb(255, 255, 0),
            OxyColor.FromRgb(0, 255, 255),
            OxyColor.FromRgb(255, 0, 255)
        };
    }
}
