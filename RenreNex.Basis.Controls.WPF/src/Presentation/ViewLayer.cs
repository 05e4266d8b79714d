namespace Presentation
{
	/// <summary>
	/// The layout of a node drawn on a layer of the canvas: nodes on higher layers are drawn
	/// over those on lower ones.
	/// </summary>
	public abstract class ViewLayer : NodeState
	{
		/// <summary>
		/// Returns the layer the node is drawn on; 0 is the lowest.
		/// </summary>
		public virtual int GetLayerIndex()
		{
			return 0;
		}
	}
}
