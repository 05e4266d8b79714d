using App.TreeNodes;
using Nodes;


namespace Adapters
{
	/// <summary>Represents a base binding of a session.</summary>
	public abstract class BindingBase : SessionBase
	{
		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="BindingBase" /> class.</summary>
		protected BindingBase(CacheBase cache, INodeSource source)
			: base(cache, source)
		{
		}

		#endregion
	}
}
