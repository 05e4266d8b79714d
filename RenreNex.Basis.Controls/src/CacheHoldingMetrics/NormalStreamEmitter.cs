using System.CodeDom;

using CacheMetricExpressions;
using ModelGraph;
using Model;

namespace CacheHoldingMetrics
{
	/// <summary>
	/// Generates the code that maps a stream to normal random values.
	/// </summary>
	public class NormalStreamEmitter : CodeGenBase
	{
		/// <summary>
		/// Returns a code expression that maps a stream to normal random values.
		/// </summary>
		public static CodeExpression CreateRandomNormalMap (
			SimulationCodeTypes context,
			IRoundOperator expr1, IRoundOperator expr2)
		{
			// Both operands are rendered in the given order and passed to RandomNormalMap on the
			// stream extra module.
			return new CodeMethodInvokeExpression(
				context.StreamExtraModuleExpression(),
				"RandomNormalMap",
				expr1.Render5(context),
				expr2.Render5(context));
		}
	}
}
