using System.CodeDom;

using ModelGraph;
using CacheMetricExpressions;
using Model;

namespace App.Generators
{
	/// <summary>
	/// Provides an implementation of translating the count statistics of a facility.
	/// </summary>
	public class CountStatsCodeBuilder: CodeGenBase
	{
		/// <summary>
		/// Translate the floating-point expression.
		/// </summary>
		public static CodeExpression CreateCountStatsCall(
			SimulationCodeTypes context,
			IDivideOperator s)
		{
			CodeTypeReferenceExpression staticClassTypeRef = context.FacilityModuleExpression();
			// The facility comes from the Value property of the rendered operand.
			CodeExpression targetExpr =
				new CodePropertyReferenceExpression(
					s.Render(context),
					"Value");
			CodeExpression pointArgExpr =
				new CodeArgumentReferenceExpression("point");
			// Emits CountStats(target).Invoke.Invoke(point), so a point parameter must be in scope
			// where the code is generated.
			return
				new CodeMethodInvokeExpression(
					new CodePropertyReferenceExpression(
						new CodeMethodInvokeExpression(
							staticClassTypeRef,
							"CountStats",
							targetExpr),
						"Invoke"),
					"Invoke",
					pointArgExpr);
		}
	}
}
