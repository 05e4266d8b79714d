/*
 * Singleton style descriptor for charts, with fixed full and display names and the plot and arrow
 * layer types.
 */
using App.Selection;
using Diagrams.Parameters;
using Modifications;

namespace Diagrams.Styles
{
    public class GraphStyle : StyleDescriptor
    {
        /// <summary>
        /// Created once with the class; GetInstance always returns this object.
        /// </summary>
        private static readonly GraphStyle defaultInstance = new GraphStyle();

        /// <summary>
        /// GetLayerTypes returns this same array on every call, so writing into the returned array
        /// changes it for all callers.
        /// </summary>
        private static readonly IContainer[] supportedStyles = new IContainer[]
        {
            PlotDescriptor.Instance,
            ArrowStyle.Instance
        };

        private GraphStyle()
        {
        }

        // Get the singleton instance of the structure
        public static GraphStyle GetInstance()
        {
            return defaultInstance;
        }

        // Declare the name
        public override string GetFullName()
        {
            return "RenreNex.Graphs.Graph";
        }

        // Declare the display name
        public override string GetDisplayName()
        {
            return "Chart";
        }

        // Declare the associated layers
        public override IContainer[] GetLayerTypes()
        {
            return supportedStyles;
        }
    }
}
