using App.Contexts;


namespace Wrappers
{
	/// <summary>Represents a base connection to a binding source.</summary>
	public abstract class ConnectionBase : TrackedCollectionBase
	{
		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="ConnectionBase" /> class.</summary>
		protected ConnectionBase(IBindingSource source)
			: base(source)
		{
		}

		#endregion
	}
}
