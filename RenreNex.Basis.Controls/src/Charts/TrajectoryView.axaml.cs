/*
 * Holds a fixed list of six OxyPlot RGB colors and exposes it through a read-only property for
 * chart code in this namespace.
 */
using OxyPlot;

namespace Charts
{
    internal static class Palettes
    {
        static readonly OxyColor[] predefined = new[]
        {
            OxyColor.FromRgb(0x00, 0x00, 0xFF),
            OxyColor.FromRgb(0xFF, 0x00, 0x00),
            OxyColor.FromRgb(0x00, 0x80, 0x00),
            OxyColor.FromRgb(0xFF, 0xFF, 0x00),
            OxyColor.FromRgb(0x00, 0xFF, 0xFF),
            OxyColor.FromRgb(0xFF, 0x00, 0xFF)
        };

        internal static OxyColor[] Predefined
        {
            // Returns the one static array rather than a copy, so every caller gets the same
            // instance.
            get { return predefined; }
        }
    }
}
