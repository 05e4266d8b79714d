using System.Collections;
using App.Contexts;

namespace App.Events
{
    /// <summary>
    /// The companion of ItemBinder for the pairs (links) of a wrapped collection: when the active
    /// source switches, the links of the old source leave and those of the new source arrive.
    /// </summary>
    internal class ItemSynchronizer
    {
        private WrappedCollection source;
        private ICollection leaving;
        private ICollection arriving;

        private ItemSynchronizer(WrappedCollection source)
        {
            this.source = source;
        }

        public static ItemSynchronizer Create(WrappedCollection source, StorageItem target)
        {
            ItemSynchronizer synchronizer = new ItemSynchronizer(source);
            ModelElement original = source.ActiveSource();
            ModelElement updated = target != null ? source.Source().GetStorage().FindElement(target) : source.Source();
            if (original != updated)
            {
                synchronizer.leaving = LinksOf(original);
                synchronizer.arriving = LinksOf(updated);
            }
            return synchronizer;
        }

        private static ICollection LinksOf(ModelElement element)
        {
            if (element == null)
            {
                return null;
            }
            ICollection links = element.GetLinks();
            return links != null && links.Count > 0 ? links : null;
        }

        /// <summary>
        /// Announces that the links of the old source are leaving.
        /// </summary>
        public void ApplyChanges()
        {
            if (leaving != null)
            {
                source.RelayPairsRemoving(leaving);
            }
        }

        /// <summary>
        /// The pairs view follows the active source, so nothing is moved here.
        /// </summary>
        public void RefreshItems()
        {
        }

        /// <summary>
        /// Announces that the old links left and the new ones arrived.
        /// </summary>
        public void RevertChanges()
        {
            if (leaving != null)
            {
                source.RelayPairsRemoved(leaving);
            }
            if (arriving != null)
            {
                source.RelayPairsAdded(arriving);
            }
        }
    }
}
