using System.CodeDom;

using ModelGraph;
using CacheMetricExpressions;
using Model;

namespace App.Generators
{
	/// <summary>
	/// Provides an implementation of translating the capture count of a facility.
	/// </summary>
	public class CaptureCountCodeBuilder: CodeGenBase
	{
		/// <summary>
		/// Translate the floating-point expression.
		/// </summary>
		public static CodeExpression CreateCaptureCountCall(
			SimulationCodeTypes context,
			IDivideOperator s)
		{
			CodeTypeReferenceExpression staticClassTypeRef = context.FacilityModuleExpression();
			// The facility is taken from the Value property of the rendered operand, so s must
			// render to something that has a Value.
			CodeExpression targetExpr =
				new CodePropertyReferenceExpression(
					s.Render(context),
					"Value");
			CodeExpression pointArgExpr =
				new CodeArgumentReferenceExpression("point");
			// Emits CaptureCount(target).Invoke.Invoke(point): the result is invoked at point, so
			// a point parameter must be in scope in the generated code.
			return
				new CodeMethodInvokeExpression(
					new CodePropertyReferenceExpression(
						new CodeMethodInvokeExpression(
							staticClassTypeRef,
							"CaptureCount",
							targetExpr),
						"Invoke"),
					"Invoke",
					pointArgExpr);
		}
	}
}
