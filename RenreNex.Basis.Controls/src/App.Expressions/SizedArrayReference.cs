using System;
using System.CodeDom;

namespace App.Expressions
{
	/// <summary>
	/// It represents an array dimension with fixed lower bounds and upper bounds that are defined by the length of an array.
	/// </summary>
	public class SizedArrayReference : global::CodeDomAdapters.ArrayDimension
	{
		private int[] lowerBounds;
		private Func<global::ModelGraph.SimulationCodeTypes, CodeExpression> arrayFn;
		private global::ModelGraph.IExpressionNode next;
		private int depth;
		
		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public SizedArrayReference (int[] lowerBound, Func<global::ModelGraph.SimulationCodeTypes, CodeExpression> upperBoundFn, global::ModelGraph.IExpressionNode rankN)
		{
			// The array is kept by reference, not copied, so later changes by the caller to the
			// bounds show through GetElements and Render.
			lowerBounds = lowerBound;
			arrayFn = upperBoundFn;
			next = rankN;
			// Depth counts this node's own dimensions plus every nested rank below it, so a
			// two-element bound array over a nested node of depth 1 gives 3.
			depth = lowerBound.Length + (rankN != null ? rankN.Depth () : 0);
		}
		
		/// <summary>
		/// Get the lower range bounds.
		/// </summary>
		public int[] GetElements ()
		{
		    return lowerBounds;
		}
		
		/// <summary>
		/// Get the nested rank node.
		/// </summary>
		public override global::ModelGraph.IExpressionNode Next ()
		{
		    return next;
		}
		
		/// <summary>
		/// Return the count of dimensions of the resulting expression.
		/// </summary>
		public override int Depth ()
		{
		    return depth;
		}
		
		/// <summary>
		/// Return the count of dimensions for the given range.
		/// </summary>
		public override int SubRank ()
		{
		    return lowerBounds.Length;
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
		    // The index i must be below SubRank, or the array access throws.
		    return new CodePrimitiveExpression (lowerBounds [i]);
		}
		
		/// <summary>
		/// Generate an expression for the upper bound
		/// </summary>
		public override CodeExpression RenderIndexed (global::ModelGraph.SimulationCodeTypes compilerInfo, int i)
		{
		    // The array expression is rebuilt on every call from the supplied function, so the
		    // result follows whatever the compiler info maps it to.
		    CodeExpression expr1 = arrayFn (compilerInfo);
		    CodeExpression expr2;
		
		    // add indices
		    for (int j = i; j > 0; j--) {
		        expr1 = new CodeArrayIndexerExpression (
		            expr1,
		            new CodePrimitiveExpression (0));
		    }
		
		    expr2 = new CodeFieldReferenceExpression (
		        expr1, "Length");
		
		    // The upper bound is inclusive: lower + Length - 1, so a lower bound of 1 with a
		    // length of 5 gives 5.
		    return new CodeBinaryOperatorExpression (
		        new CodeBinaryOperatorExpression (
		            this.Render (compilerInfo, i),
		            CodeBinaryOperatorType.Add,
		            expr2),
		        CodeBinaryOperatorType.Subtract,
		        new CodePrimitiveExpression (1));
		}
	}
}
