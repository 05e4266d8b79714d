using App.Contexts;
using Nodes;


namespace App.Rules
{
	/// <summary>Represents a base activation notifier.</summary>
	public abstract class ActivationBase : NotifierBase
	{
		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="ActivationBase" /> class.</summary>
		protected ActivationBase(TrackedCollectionBase collection, IStorageRecord record)
			: base(collection, record)
		{
		}

		#endregion
	}
}
