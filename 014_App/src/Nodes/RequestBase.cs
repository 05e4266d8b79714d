using App.Core2;
using App.Events;
using ModelElement = App.Events.ModelElement;
using Core;


namespace Nodes
{
	/// <summary>Represents a base tree node of a model element.</summary>
	public abstract class RequestBase : TreeNode
	{
		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="RequestBase" /> class.</summary>
		protected RequestBase(ModelElement owner, IStorageProvider provider)
			: base(owner, provider)
		{
		}

		#endregion
	}
}
