using System.CodeDom;

using Model;
using ModelGraph;
using CacheMetricExpressions;

namespace CacheHoldingMetrics
{
    /// <summary>
    /// Translates the 'RandomUniformIntMap' call.
    /// </summary>
    public class RandomUniformIntMapCode: CodeGenBase
    {
		/// <summary>
		/// Return the expression that maps the stream by uniform random integers.
		/// </summary>
		/// <param name="types">the simulation code types</param>
		/// <param name="expr1">the 1st expression</param>
		/// <param name="expr2">the 2nd expression</param>
		public static CodeExpression BuildUniformIntMapExpression(SimulationCodeTypes types, IRoundOperator expr1, IRoundOperator expr2)
		{
			// Both bounds are rendered with RenderNegated, unlike RandomUniformMap, which uses
			// Render5. Their order becomes the argument order of the call.
			CodeExpression runExpr = types.StreamExtraModuleExpression();
			CodeExpression methodExpr1 = expr1.RenderNegated(types);
			CodeExpression methodExpr2 = expr2.RenderNegated(types);
			return (new CodeMethodInvokeExpression(
				runExpr,
				"RandomUniformIntMap",
				methodExpr1,
				methodExpr2));
		}
	}
}
