using System.CodeDom;

using ModelGraph;
using CacheMetricExpressions;
using Model;

namespace App.Generators
{
	/// <summary>
	/// Provides an implementation of translating the holding time of a facility.
	/// </summary>
	public class HoldingTimeCodeBuilder: CodeGenBase
	{
		/// <summary>
		/// Translate the floating-point expression.
		/// </summary>
		public static CodeExpression CreateHoldingTimeCall(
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
			// Emits HoldingTime(target).Invoke.Invoke(point), so a point parameter must be in
			// scope in the generated code.
			return
				new CodeMethodInvokeExpression(
					new CodePropertyReferenceExpression(
						new CodeMethodInvokeExpression(
							staticClassTypeRef,
							"HoldingTime",
							targetExpr),
						"Invoke"),
					"Invoke",
					pointArgExpr);
		}
	}
}
