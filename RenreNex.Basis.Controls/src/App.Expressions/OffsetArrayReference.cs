using System.CodeDom;

namespace App.Expressions
{
	/// <summary>
	/// It represents an array dimension with zero-based bounds of the specified sizes.
	/// </summary>
	public class OffsetArrayReference : global::CodeDomAdapters.ArrayDimension
	{
		private int[] sizes;
		private global::ModelGraph.IExpressionNode next;
		private int depth;
		
		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public OffsetArrayReference (int[] bounds, global::ModelGraph.IExpressionNode rankN)
		{
			// The sizes array is kept by reference, so later changes by the caller show through.
			sizes = bounds;
			next = rankN;
			// Depth adds the nested rank's depth to this node's own dimensions.
			depth = bounds.Length + (rankN != null ? rankN.Depth () : 0);
		}
		
		/// <summary>
		/// Get the dimensions of the range.
		/// </summary>
		public int[] GetElements ()
		{
		    return sizes;
		}
		
		/// <summary>
		/// Get the nested rank node.
		/// </summary>
		public override global::ModelGraph.IExpressionNode Next ()
		{
		    return next;
		}
		
		/// <summary>
		/// Get the count of dimensions of the resulting expression.
		/// </summary>
		public override int Depth ()
		{
		    return depth;
		}
		
		/// <summary>
		/// Return the count of dimensions for the range.
		/// </summary>
		public override int SubRank ()
		{
		    return sizes.Length;
		}
		
		/// <summary>
		/// Return the current unit, which is not defined here.
		/// </summary>
		public override global::ModelGraph.DataUnit Current ()
		{
		    return null;
		}
		
		/// <summary>
		/// Return the category of the array.
		/// </summary>
		public override global::CodeDomAdapters.ModelCollection Owner ()
		{
		    return global::App.Expressions.EmptyList.Instance;
		}
		
		/// <summary>
		/// Generate an expression for the lower bound
		/// </summary>
		public override CodeExpression Render (global::ModelGraph.SimulationCodeTypes compilerInfo, int i)
		{
		    // Every dimension starts at zero regardless of i.
		    return new CodePrimitiveExpression (0);
		}
		
		/// <summary>
		/// Generate an expression for the upper bound
		/// </summary>
		public override CodeExpression RenderIndexed (global::ModelGraph.SimulationCodeTypes compilerInfo, int i)
		{
		    // The upper bound is inclusive, so a size of 10 gives 9; a size of zero gives -1, an
		    // empty range.
		    return new CodePrimitiveExpression (sizes [i] - 1);
		}
	}
}
