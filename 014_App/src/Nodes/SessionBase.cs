using App.Core2;
using App.Events;


namespace Nodes
{
	/// <summary>Represents a base model element bound to a node source.</summary>
	public abstract class SessionBase : ModelElement
	{
		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="SessionBase" /> class.</summary>
		protected SessionBase(CacheBase cache, INodeSource source)
			: base(cache, source)
		{
		}

		#endregion
	}
}
