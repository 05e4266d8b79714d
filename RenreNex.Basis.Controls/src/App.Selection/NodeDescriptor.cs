namespace App.Selection
{
	/// <summary>
	/// Describes a kind of diagram node by its names and the layer types of its ports.
	/// </summary>
	public abstract class NodeDescriptor
	{
		/// <summary>
		/// Returns the layer types of the node's ports, in order.
		/// </summary>
		public abstract IContainer[] GetPorts();

		/// <summary>
		/// Returns the short name of the node kind.
		/// </summary>
		public abstract string GetName();

		/// <summary>
		/// Returns the stable full name under which the node kind is stored.
		/// </summary>
		public abstract string GetFullName();

		public override string ToString()
		{
			return GetFullName();
		}
	}
}
