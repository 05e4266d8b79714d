using App.TreeNodes;
using Nodes;

namespace App.Contexts
{
    /// <summary>
    /// An item of a tracked collection: the cache kept for one storage record of the collection.
    /// </summary>
    public abstract class StorageItem : CacheBase
    {
        protected readonly TrackedCollectionBase collection;
        protected readonly IStorageRecord record;

        protected StorageItem(TrackedCollectionBase collection, IStorageRecord record)
            : base(record)
        {
            this.collection = collection;
            this.record = record;
        }

        /// <summary>
        /// The record the item stands for; the collection keys its items by it.
        /// </summary>
        public IStorageRecord GetRecord()
        {
            return record;
        }

        public override TrackedCollectionBase Parent()
        {
            return collection;
        }
    }
}
