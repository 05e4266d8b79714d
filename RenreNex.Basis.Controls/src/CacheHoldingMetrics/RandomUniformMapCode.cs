using System.CodeDom;

using Model;
using ModelGraph;
using CacheMetricExpressions;

namespace CacheHoldingMetrics
{
    /// <summary>
    /// Translates the 'RandomUniformMap' call.
    /// </summary>
    public class RandomUniformMapCode: CodeGenBase
    {
		/// <summary>
		/// Return the expression that maps the stream by uniform random numbers.
		/// </summary>
		/// <param name="types">the simulation code types</param>
		/// <param name="expr1">the 1st expression</param>
		/// <param name="expr2">the 2nd expression</param>
		public static CodeExpression BuildUniformMapExpression(SimulationCodeTypes types, IRoundOperator expr1, IRoundOperator expr2)
		{
			// Both operands are rendered with Render5 and passed in order to RandomUniformMap on
			// the stream extra module.
			CodeExpression runExpr = types.StreamExtraModuleExpression();
			CodeExpression methodExpr1 = expr1.Render5(types);
			CodeExpression methodExpr2 = expr2.Render5(types);
			return (new CodeMethodInvokeExpression(
				runExpr,
				"RandomUniformMap",
				methodExpr1,
				methodExpr2));
		}
	}
}
