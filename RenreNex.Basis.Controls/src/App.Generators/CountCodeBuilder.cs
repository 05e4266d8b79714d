using System.CodeDom;

using ModelGraph;
using CacheMetricExpressions;
using Model;

namespace App.Generators
{
	/// <summary>
	/// Provides an implementation of translating the count of a facility.
	/// </summary>
	public class CountCodeBuilder: CodeGenBase
	{
		/// <summary>
		/// Translate the floating-point expression.
		/// </summary>
		public static CodeExpression CreateCountCall(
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
			// Emits Count(target).Invoke.Invoke(point), which needs a point parameter in scope
			// where the code is generated.
			return
				new CodeMethodInvokeExpression(
					new CodePropertyReferenceExpression(
						new CodeMethodInvokeExpression(
							staticClassTypeRef,
							"Count",
							targetExpr),
						"Invoke"),
					"Invoke",
					pointArgExpr);
		}
	}
}
