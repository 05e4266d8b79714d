namespace Shaping
{
	/// <summary>
	/// The data of a node: its layers, in the order its kind reads them.
	/// </summary>
	public interface NodeData
	{
		/// <summary>
		/// Returns the layers of the node.
		/// </summary>
		object[] GetLayers();
	}
}
