using App.Adapters;
using Core;
using Nodes;
using Wrappers;

namespace EditActions
{
	/// <summary>
    /// A recording node that belongs to a record list.
    /// </summary>
    public abstract class RangeHost : PartitionRange, INodeSource, IStorageProvider
    {
        /// <summary>
        /// Gets the record list that owns the node.
        /// </summary>
        public abstract IRecordList GetOwner();

        /// <summary>Initializes a new instance of the <see cref="RangeHost" /> class.</summary>
        /// <param name="recorder">The recorder of the commands.</param>
        protected RangeHost(IColumnInfo recorder) : base(recorder)
        {
        }
    }
}
