using System.CodeDom;

namespace App.Generators
{
	/// <summary>
	/// It represents an expression that transforms a stream with the random binomial map.
	/// </summary>
	public class RandomBinomialMapGenerator : global::Model.CodeGenBase
	{
		/// <summary>
		/// Evaluate an expression of a simulation type.
		/// </summary>
		public static CodeExpression Generate (global::ModelGraph.SimulationCodeTypes compilerInfo, global::CacheMetricExpressions.IRoundOperator pa0, global::CacheMetricExpressions.IRoundOperator pa1)
		{
		    CodeExpression expr1 = compilerInfo.StreamExtraModuleExpression ();
		
		    // The first operand goes through Render5 and the second through RenderNegated, and
		    // RandomBinomialMap takes them in that order.
		    CodeExpression p1 = pa0.Render5 (compilerInfo);
		    CodeExpression p2 = pa1.RenderNegated (compilerInfo);
		    return new CodeMethodInvokeExpression (
		        expr1, "RandomBinomialMap", p1, p2);
		}
	}
}
