using App.Layout;
using Model;

namespace App.Graphing
{
    /// <summary>
    /// Describes the CLD arrow and the elements it is built of.
    /// </summary>
    public class ArrowStyle : NodeDescriptor
    {
        /// <summary>
        /// Assigned once in the static constructor, so every caller shares one descriptor.
        /// </summary>
        public static readonly ArrowStyle Instance;

        private readonly IDescribable[] features;

        private ArrowStyle()
        {
            // Order matters: ArrowNode reads the curve at index 0 and the description at index 1.
            features = new IDescribable[]
            {
                CurveFactory.Instance,
                DescribedItemFactory.Instance
            };
        }

        /// <summary>
        /// Gets the type name.
        /// </summary>
        public override string GetTypeName()
        {
            // Used as the stored type name, so changing it can stop saved diagrams from matching
            // this descriptor.
            return "RenreNex.CLD.Arrow";
        }

        /// <summary>
        /// Returns the friendly name.
        /// </summary>
        public override string GetDisplayName()
        {
            return "CLD Arrow";
        }

        /// <summary>
        /// Returns a list of element factories.
        /// </summary>
        public override IDescribable[] GetFeatures()
        {
            // The shared array itself is returned, so a caller that modifies it changes it for
            // every caller.
            return features;
        }

        static ArrowStyle()
        {
            Instance = new ArrowStyle();
        }
    }
}
