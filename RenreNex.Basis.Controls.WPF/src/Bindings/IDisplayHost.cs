namespace Bindings
{
	/// <summary>
	/// An item that shows the items of a display provider, such as a chart of the diagram.
	/// </summary>
	public interface IDisplayHost
	{
		/// <summary>
		/// Gets the provider of the items shown.
		/// </summary>
		IDisplayProvider GetProvider();
	}
}
