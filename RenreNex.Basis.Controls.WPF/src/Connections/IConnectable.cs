namespace Connections
{
	/// <summary>
	/// An element a connection may be made to: enabled while a connection is being made, it
	/// tells what is known of it for connecting.
	/// </summary>
	public interface IConnectable
	{
		/// <summary>
		/// Makes the element take connections in the context; returns whether it does.
		/// </summary>
		bool Enable(ConnectionContext context);

		/// <summary>
		/// Makes the element take no more connections in the context.
		/// </summary>
		void Disable(ConnectionContext context);

		/// <summary>
		/// Gets what is known of the element for connecting.
		/// </summary>
		ConnectionInfo Info { get; }
	}
}
