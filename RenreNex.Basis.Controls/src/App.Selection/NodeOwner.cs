namespace App.Selection
{
	/// <summary>
	/// The holder of project nodes, to which a node reports where it belongs.
	/// </summary>
	public abstract class NodeOwner
	{
		/// <summary>
		/// Adds a node to the holder.
		/// </summary>
		public abstract void Add(IProjectNode node);
	}
}
