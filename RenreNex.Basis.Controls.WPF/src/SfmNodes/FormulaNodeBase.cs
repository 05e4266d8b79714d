using App.Axes;
using App.Overlays;
using Presentation;

namespace SfmNodes
{
	/// <summary>
	/// Represents an abstract resizable node.
	/// </summary>
	public abstract partial class FormulaNodeBase : ResizableOverlay
	{
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="nickname">the unique case-sensitive nickname of the equation</param>
		public FormulaNodeBase(string nickname) : base(nickname)
		{
		}

		protected override NodeLayout CreateLayout()
		{
			return new FormulaEvaluator(this);
		}

		/// <summary>
		/// Represents the bounds of the node.
		/// </summary>
		protected class FormulaEvaluator : ResizableNode.ResizableNodeBounds
		{
			/// <summary>
			/// Lower bound, in layout units, on the size the node can be resized to.
			/// </summary>
			private static readonly int minimumSize = 20;

			private readonly FormulaNodeBase node;

			public FormulaEvaluator(FormulaNodeBase node) : base(node)
			{
				this.node = node;
			}

			public override int MinimumSize
			{
				get { return minimumSize; }
			}
		}
	}
}
