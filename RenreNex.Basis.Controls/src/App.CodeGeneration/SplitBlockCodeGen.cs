using System.CodeDom;
using CacheMetricExpressions;
using ModelGraph;
using Model;

namespace App.CodeGeneration
{
	/// <summary>
	/// Builds the split block: the count copies of each transact start in the target block, the
	/// transact itself goes on.
	/// </summary>
	public class SplitBlockCodeGen : CodeGenBase
	{
		public static CodeExpression Render(SimulationCodeTypes types, IRoundOperator count, ISubtractOperator block)
		{
			return new CodeMethodInvokeExpression(types.BlocksExpression(), "SplitByCount", count.RenderNegated(types), block.Render(types));
		}
	}
}
