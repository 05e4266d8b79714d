namespace Connections
{
	/// <summary>
	/// The view of an element a connection may be made to.
	/// </summary>
	public interface IConnectableView
	{
		/// <summary>
		/// Returns the element the view shows.
		/// </summary>
		IConnectable GetElement();
	}
}
