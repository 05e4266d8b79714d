/*
 * Describes the SFM Stock node as a shared descriptor with a fixed module id, a fixed display name
 * and a four-entry component list built once by the static constructor. Resolve and Describe
 * return null, and Lookup returns Scale.Default, whatever argument they get.
 */
namespace SfmElements
{
    public class SfmStock : global::Model.NodeDescriptor
    {
        /// <summary>
        /// Set once by the static constructor, so every read of Instance returns this same object.
        /// </summary>
        private static readonly global::SfmElements.SfmStock instance;

        private static readonly global::Model.IDescribable[] components;

        public static global::SfmElements.SfmStock Instance
        {
            get
            {
                return instance;
            }
        }
        public override string ModuleId()
        {
            return "RenreNex.SFM.Stock";
        }
        public override string DisplayName()
        {
            return "SFM Stock";
        }
        /// <summary>
        /// Hands out the shared array itself rather than a copy, so a caller writing into it
        /// changes the result for all instances.
        /// </summary>
        public override global::Model.IDescribable[] Components()
        {
            return components;
        }
        public global::App.Panels.StockRecord Resolve(global::Abstractions.Scale m)
        {
            return null;
        }
        public string Describe(global::Abstractions.Scale m)
        {
            return null;
        }
        public global::Abstractions.Scale Lookup(global::App.Panels.StockRecord m)
        {
            return global::Abstractions.Scale.Default;
        }
        public SfmStock()
        {
        }
        static SfmStock()
        {
            instance = new global::SfmElements.SfmStock();
            // Components returns the entries in this order.
            components = new global::Model.IDescribable[]{global::Captions.ManagedLayerFactory.Instance14, global::Captions.ReturnBranchFactory.Instance10, global::App.Layout.DescribedItemFactory.Instance, global::Flows.StockFactory.Instance};
        }
    }
}
