using App.Contexts;
using Nodes;
using Wrappers;


namespace App.Rules
{
	/// <summary>Represents a base notifier channel.</summary>
	public abstract class NotifierBase : ChannelBase
	{
		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="NotifierBase" /> class.</summary>
		protected NotifierBase(TrackedCollectionBase collection, IStorageRecord record)
			: base(collection, record)
		{
		}

		#endregion
	}
}
