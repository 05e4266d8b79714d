using System.CodeDom;

using Core;
using ModelGraph;
using CacheMetricExpressions;
using Model;

namespace App.Generators
{
	/// <summary>
	/// Provides an implementation of translating the exponential map function given by a delegate.
	/// </summary>
	public class ExponentialMapCDelegateBuilder: CodeGenBase
	{
		/// <summary>
		/// Translate the generic expression.
		/// </summary>
		public static CodeExpression CreateExponentialMapCDelegate(
			SimulationCodeTypes context,
			IRoundOperator rate)
		{
			// The call goes to the signal module, while the delegate wrapper comes from the
			// eventive module.
			CodeExpression runVarsVarExpr = context.SignalExtraModuleExpression();
			CodeTypeReferenceExpression staticClassTypeRef = context.EventiveModuleExpression();
			string dtype = "FromDelegateGeneric<double>";
			// The rate is rendered to source text inside a lambda over point, so the rendered
			// expression may use point and nothing typed is checked until the generated code
			// compiles.
			CodeExpression objectCreationExpr =
				new CodeSnippetExpression("(point) => " + global::Core.CodeGenerator.GenerateExpression(rate.Render5(context)));
			CodeExpression dsexpr =
				new CodeMethodInvokeExpression(staticClassTypeRef, dtype, objectCreationExpr);
			return new CodeMethodInvokeExpression(runVarsVarExpr, "RandomExponentialMapC", dsexpr);
		}
	}
}
