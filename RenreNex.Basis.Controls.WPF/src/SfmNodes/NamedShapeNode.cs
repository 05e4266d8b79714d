using Flows;

namespace SfmNodes
{
	/// <summary>
	/// A named node drawn as a rectangle: a shape layer and the label layer its name is shown on.
	/// </summary>
	public abstract class NamedShapeNode : Captions.RectangleBase
	{
		protected NamedShapeNode(string name)
			: base(name)
		{
		}

		/// <summary>
		/// Returns the shape layer of the node.
		/// </summary>
		public virtual ShapeElement ShapeLayer4()
		{
			return GetShapeLayer();
		}

		/// <summary>
		/// Returns the label layer the name of the node is shown on.
		/// </summary>
		public virtual LabelElement LabelLayer3()
		{
			return GetLabelLayer();
		}
	}
}
