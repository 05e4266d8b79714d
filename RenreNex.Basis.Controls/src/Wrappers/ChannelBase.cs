using App.Contexts;
using Nodes;


namespace Wrappers
{
	/// <summary>Represents a base channel over a tracked collection.</summary>
	public abstract class ChannelBase : StorageItem
	{
		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="ChannelBase" /> class.</summary>
		protected ChannelBase(TrackedCollectionBase collection, IStorageRecord record)
			: base(collection, record)
		{
		}

		#endregion
	}
}
