/*
 * Singleton style descriptor for text, with fixed full and display names and three layer types:
 * text shape, text rectangle and arrow.
 */
using Adapters;
using App.Selection;
using Modifications;

namespace Diagrams.Styles
{
    public class TextStyle : StyleDescriptor
    {
        /// <summary>
        /// Built once with the class; GetInstance hands out this object, and the private
        /// constructor allows no other.
        /// </summary>
        private static readonly TextStyle defaultInstance = new TextStyle();

        /// <summary>
        /// Returned as is by GetLayerTypes, so all callers share one array.
        /// </summary>
        private static readonly IContainer[] supportedStyles = new IContainer[]
        {
            TextShapeStyle.Instance,
            TextRectangleStyle.Instance,
            ArrowStyle.Instance
        };

        private TextStyle()
        {
        }

        // Get the singleton instance of the structure
        public static TextStyle GetInstance()
        {
            return defaultInstance;
        }

        // Declare the name
        public override string GetFullName()
        {
            return "RenreNex.CLD.Text";
        }

        // Declare the display name
        public override string GetDisplayName()
        {
            return "CLD Text";
        }

        // Declare the associated layers
        public override IContainer[] GetLayerTypes()
        {
            return supportedStyles;
        }
    }
}
