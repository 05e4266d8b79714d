using System;
using Microsoft.FSharp.Core;
using OxyPlot;

namespace Charts
{
    /// <summary>
    /// The colours a chart gives its series, in order.
    /// </summary>
    [Serializable]
    public class ColorPalette
    {
        internal FSharpRef<ColorPalette> cf;
        private readonly OxyColor[] colors;

        public ColorPalette(OxyColor[] colors)
        {
            this.cf = new FSharpRef<ColorPalette>(null);
            this.colors = colors;
            this.cf.contents = this;
        }

        /// <summary>
        /// The colours.
        /// </summary>
        public OxyColor[] E()
        {
            return colors;
        }
    }
}
