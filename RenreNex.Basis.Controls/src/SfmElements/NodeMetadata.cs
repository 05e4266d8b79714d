/*
 * Three singleton descriptors, for link, name and polarity nodes, each give a qualified name, a
 * display name and an ordered array of layer factories. The array order matches the positions the
 * node classes read: polarity nodes read shape, label and descriptive at 0, 1 and 2, and name
 * nodes read shape and label at 0 and 1. Each instance is created by a static initializer and
 * reached only through GetInstance, since the constructors are private.
 */
using App.Layout;
using Captions;
using Flows;
using Model;

namespace SfmElements
{
    /// <summary>
    /// Describes the link node.
    /// </summary>
    public class LinkMetadata : NodeDescriptor
    {
        /// <summary>
        /// Built once when the class is initialized; GetInstance returns this same object on every
        /// call.
        /// </summary>
        private static readonly LinkMetadata instance = new LinkMetadata();

        /// <summary>
        /// An instance field filled by the constructor. Only the one instance exists, so there is
        /// still only one array.
        /// </summary>
        private readonly IDescribable[] layerKinds;

        private LinkMetadata()
        {
            // The gate factory is at position 0 and the described item at position 1; CurvedLink
            // reads its described child at position 1.
            layerKinds = new IDescribable[] { SimpleGateFactory.Instance2, DescribedItemFactory.Instance };
        }

        public static LinkMetadata GetInstance()
        {
            return instance;
        }

        public override string GetQualifiedName()
        {
            return "RenreNex.SFM.Link";
        }

        public override string GetDisplayName()
        {
            return "SFM Link";
        }

        /// <summary>
        /// Returns the stored array itself, not a copy, so writing into it changes the layer kinds
        /// for all later readers.
        /// </summary>
        public override IDescribable[] GetLayerKinds()
        {
            return layerKinds;
        }
    }

    /// <summary>
    /// Describes the name node.
    /// </summary>
    public class NameMetadata : NodeDescriptor
    {
        /// <summary>
        /// Static fields initialize in textual order, so this instance is built before layerKinds
        /// is set. That is harmless only because the constructor does not read layerKinds.
        /// </summary>
        private static readonly NameMetadata instance = new NameMetadata();

        /// <summary>
        /// Shared and static. Position 0 is the shape, and position 1 comes from TitleCaptionFactory.
        /// </summary>
        private static readonly IDescribable[] layerKinds =
            new IDescribable[] { ShapeFactory.Instance, TitleCaptionFactory.Instance3 };

        private NameMetadata()
        {
        }

        public static NameMetadata GetInstance()
        {
            return instance;
        }

        public override string GetQualifiedName()
        {
            return "RenreNex.SFM.Name";
        }

        public override string GetDisplayName()
        {
            return "SFM Name";
        }

        public override IDescribable[] GetLayerKinds()
        {
            return layerKinds;
        }
    }

    /// <summary>
    /// Describes the link polarity node.
    /// </summary>
    public class PolarityMetadata : NodeDescriptor
    {
        private static readonly PolarityMetadata instance = new PolarityMetadata();

        /// <summary>
        /// Shape, value caption and described item, in the order PolarityNode reads them at
        /// positions 0, 1 and 2.
        /// </summary>
        private static readonly IDescribable[] layerKinds =
            new IDescribable[] { ShapeFactory.Instance, ValueCaptionFactory.Instance5, DescribedItemFactory.Instance };

        private PolarityMetadata()
        {
        }

        public static PolarityMetadata GetInstance()
        {
            return instance;
        }

        public override string GetQualifiedName()
        {
            // The qualified names differ only in their last segment: Link, Name or Polarity.
            return "RenreNex.SFM.Polarity";
        }

        public override string GetDisplayName()
        {
            return "SFM Link Polarity";
        }

        public override IDescribable[] GetLayerKinds()
        {
            return layerKinds;
        }
    }
}
