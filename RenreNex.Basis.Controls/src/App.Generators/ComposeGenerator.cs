using System.CodeDom;

namespace App.Generators
{
	/// <summary>
	/// It generates a composition of two blocks.
	/// </summary>
	public class ComposeGenerator : global::Model.CodeGenBase
	{
		/// <summary>
		/// Evaluate an expression of a simulation type.
		/// </summary>
		public static CodeExpression Generate (global::ModelGraph.SimulationCodeTypes compilerInfo, global::CacheMetricExpressions.ISubtractOperator pa0, global::CacheMetricExpressions.ISubtractOperator pa1)
		{
		    CodeExpression expr1 = compilerInfo.BlockModuleExpression ();
		    CodeExpression iterationsMethodExpr1 = pa0.Render (compilerInfo);
		    CodeExpression iterationsMethodExpr2 = pa1.Render (compilerInfo);
		    // Compose takes the first block and then the second, so swapping the operands changes
		    // the order of the composed blocks.
		    return new CodeMethodInvokeExpression (
		        expr1, "Compose", iterationsMethodExpr1, iterationsMethodExpr2);
		}
	}
}
