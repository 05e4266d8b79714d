using System.CodeDom;

using Model;
using ModelGraph;
using CacheMetricExpressions;

namespace CacheHoldingMetrics
{
	/// <summary>
	/// Translates the 'ChangedMapLazy' call.
	/// </summary>
	public class ChangedMapLazyCode: CodeGenBase
	{
		/// <summary>
		/// Return the expression that invokes 'ChangedMapLazy'.
		/// </summary>
		/// <param name="types">the simulation code types</param>
		/// <param name="operand">the underlying expression</param>
		public static CodeExpression BuildChangedMapLazyExpression(SimulationCodeTypes types, IFloorOperator operand)
		{
			// The call is static on the extra module type and takes the single operand rendered
			// with Render.
			CodeTypeReferenceExpression typeExpr1 = types.RefExtraModuleExpression();
			CodeExpression expr1 = operand.Render(types);
			return new CodeMethodInvokeExpression(typeExpr1, "ChangedMapLazy", new CodeExpression[]{ expr1 });
		}
	}
}
