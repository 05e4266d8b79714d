using App.Layout;
using App.Series;
using Flows;
using Model;

namespace App.Graphing
{
    /// <summary>
    /// Describes the CLD text and the elements it is built of.
    /// </summary>
    public class TextStyle : NodeDescriptor
    {
        /// <summary>
        /// Reached only through GetInstance; set once by the static constructor.
        /// </summary>
        private static readonly TextStyle instance;

        private static readonly IDescribable[] features;

        private TextStyle() { }

        /// <summary>
        /// Gets an instance of the TextStyle class.
        /// </summary>
        public static TextStyle GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Gets the type name.
        /// </summary>
        public override string GetTypeName()
        {
            // Used as the stored type name, so renaming it can break loading of saved data.
            return "RenreNex.CLD.Text";
        }

        /// <summary>
        /// Returns the friendly name.
        /// </summary>
        public override string GetDisplayName()
        {
            return "CLD Text";
        }

        /// <summary>
        /// Returns a list of element factories.
        /// </summary>
        public override IDescribable[] GetFeatures()
        {
            // The shared array is returned directly, so modifying it affects every caller.
            return features;
        }

        static TextStyle()
        {
            instance = new TextStyle();
            // Order matches TextLabelNode's layer indexes 0, 1 and 2 for shape, label and
            // description.
            features = new IDescribable[] { InertProvider.Instance19, LabelFactory.Instance, DescribedItemFactory.Instance };
        }
    }
}
