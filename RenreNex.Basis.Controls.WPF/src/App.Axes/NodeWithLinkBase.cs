using Flows;
using Presentation;

namespace App.Axes
{
	/// <summary>
	/// A node with a shape and a label that can be linked to: its primary data is its shape,
	/// its secondary data its label.
	/// </summary>
	public abstract class NodeWithLinkBase : ObservableShape
	{
		/// <summary>
		/// Creates the node with the given name.
		/// </summary>
		protected NodeWithLinkBase(string name)
			: base(name)
		{
		}

		/// <summary>
		/// Gets the shape of the node.
		/// </summary>
		public virtual ShapeElement PrimaryData
		{
			get { return base.Data; }
		}

		/// <summary>
		/// Gets the label of the node.
		/// </summary>
		public virtual LabelElement SecondaryData
		{
			get { return base.GetLabelLayer(); }
		}

		/// <summary>
		/// The shape of the node is its primary data.
		/// </summary>
		public override ShapeElement Data
		{
			get { return PrimaryData; }
		}

		/// <summary>
		/// The label of the node is its secondary data.
		/// </summary>
		public override LabelElement GetLabelLayer()
		{
			return SecondaryData;
		}
	}
}
