using App.Layout;
using Captions;
using Flows;
using Model;

namespace App.Graphing
{
    /// <summary>
    /// Describes the CLD arrow polarity and the elements it is built of.
    /// </summary>
    public class PolarityStyle : NodeDescriptor
    {
        public static readonly PolarityStyle Instance;

        private static readonly IDescribable[] features;

        private PolarityStyle() { }

        /// <summary>
        /// Gets the type name.
        /// </summary>
        public override string GetTypeName()
        {
            // Used as the stored type name; renaming it can break matching with saved data.
            return "RenreNex.CLD.Polarity";
        }

        /// <summary>
        /// Returns the friendly name.
        /// </summary>
        public override string GetDisplayName()
        {
            return "CLD Arrow Polarity";
        }

        /// <summary>
        /// Returns a list of element factories.
        /// </summary>
        public override IDescribable[] GetFeatures()
        {
            // The shared static array is returned, not a copy.
            return features;
        }

        static PolarityStyle()
        {
            Instance = new PolarityStyle();
            // Order matches PolarityNode's layer indexes: shape, label, description.
            features = new IDescribable[] { ShapeFactory.Instance, DefaultProvider.Instance17, DescribedItemFactory.Instance };
        }
    }
}
