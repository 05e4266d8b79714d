using App.TreeNodes;
using Nodes;


namespace App.Rules
{
	/// <summary>Represents a base subspace binding.</summary>
	public abstract partial class SubspaceBase : global::Adapters.BindingBase
	{
		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="SubspaceBase" /> class.</summary>
		protected SubspaceBase(CacheBase cache, INodeSource source)
			: base(cache, source)
		{
		}

		#endregion
	}
}
