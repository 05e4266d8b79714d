using Domain;
using App.Diagrams.Links;

namespace App.Diagrams.Bases
{
	/// <summary>
	/// A node that holds other nodes, and the line style its links are drawn with.
	/// </summary>
	public abstract class NodeContainer : NodeBase
	{
		private LineStyle lineStyle = LineStyle.Solid;

		protected NodeContainer(string name) : base(name)
		{
		}

		/// <summary>
		/// The line style of the links in the container.
		/// </summary>
		public LineStyle bW()
		{
			return lineStyle;
		}
	}
}
