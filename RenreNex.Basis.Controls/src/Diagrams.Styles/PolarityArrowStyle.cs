/*
 * Style descriptor for polarity arrows, declaring fixed names and the name, rectangle-shape and
 * arrow layer types.
 */
using Adapters;
using App.Selection;
using Modifications;

namespace Diagrams.Styles
{
    public class PolarityArrowStyle : StyleDescriptor
    {
        /// <summary>
        /// The only instance, since the constructor is private.
        /// </summary>
        private static readonly PolarityArrowStyle defaultInstance = new PolarityArrowStyle();

        /// <summary>
        /// Shared by every GetLayerTypes call, in the order name, rectangle shape, arrow.
        /// </summary>
        private static readonly IContainer[] supportedStyles = new IContainer[]
        {
            NameStyle.Instance,
            RectangleShapeStyle.Instance,
            ArrowStyle.Instance
        };

        private PolarityArrowStyle()
        {
        }

        // Declare the name
        public override string GetFullName()
        {
            return "RenreNex.CLD.Polarity";
        }

        // Declare the display name
        public override string GetDisplayName()
        {
            return "CLD Arrow Polarity";
        }

        // Declare the associated layers
        public override IContainer[] GetLayerTypes()
        {
            return supportedStyles;
        }
    }
}
