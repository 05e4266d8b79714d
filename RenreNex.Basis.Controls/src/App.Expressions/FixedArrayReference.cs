using System;
using System.CodeDom;

namespace App.Expressions
{
	/// <summary>
	/// It represents an array dimension that is defined by the fixed bounds only.
	/// </summary>
	public class FixedArrayReference : global::CodeDomAdapters.ArrayDimension
	{
		private int[] bounds;
		private int depth;
		
		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public FixedArrayReference (int[] bounds)
		{
			this.bounds = bounds;
			// Depth is the bound count alone, since this dimension never has a nested rank node.
			depth = bounds.Length;
		}
		
		/// <summary>
		/// Get the bounds.
		/// </summary>
		public int[] GetElements ()
		{
		    return bounds;
		}
		
		/// <summary>
		/// Get the nested rank node, which is absent.
		/// </summary>
		public override global::ModelGraph.IExpressionNode Next ()
		{
		    return null;
		}
		
		/// <summary>
		/// Get the count of dimensions of the resulting expression.
		/// </summary>
		public override int Depth ()
		{
		    return depth;
		}
		
		/// <summary>
		/// Return the count of dimensions for the bounds.
		/// </summary>
		public override int SubRank ()
		{
		    return bounds.Length;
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
		    // Each element is used directly as a lower bound; the index i must be below SubRank.
		    return new CodePrimitiveExpression (bounds [i]);
		}
		
		/// <summary>
		/// Generate an expression for the upper bound, which is not supported.
		/// </summary>
		public override CodeExpression RenderIndexed (global::ModelGraph.SimulationCodeTypes compilerInfo, int i)
		{
		    // Callers must not ask this dimension for an upper bound, because it carries no length
		    // to derive one from.
		    throw new NotSupportedException ();
		}
	}
}
