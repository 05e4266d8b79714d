namespace Presentation
{
	/// <summary>
	/// The layout of a node that keeps a smallest size: its bounds are never narrower or lower
	/// than MinimumSize.
	/// </summary>
	public abstract class NodeLayout : ViewLayer
	{
		/// <summary>
		/// Gets the smallest width and height of the node; 0 sets no bound.
		/// </summary>
		public virtual int MinimumSize
		{
			get { return 0; }
		}
	}
}
