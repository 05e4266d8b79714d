using System.CodeDom;

using Model;
using ModelGraph;
using CacheMetricExpressions;

namespace CacheHoldingMetrics
{
	/// <summary>
	/// Translates reading a reference value at the current point.
	/// </summary>
	public class PointReadInvokeCode: CodeGenBase
	{
		/// <summary>
		/// Write the expression that reads the value and invokes it at the current point.
		/// </summary>
		/// <param name="types">the simulation code types</param>
		/// <param name="operand">the underlying expression</param>
		public static CodeExpression BuildPointReadInvokeExpression(SimulationCodeTypes types, IFloorOperator operand)
		{
			CodeTypeReferenceExpression typeExpr0 = types.RefModuleExpression();
			// The generated shape is Read(operand.Value).Invoke.Invoke(point). The enclosing
			// generated method must declare a parameter named point.
			CodeExpression expr0 = new CodePropertyReferenceExpression(operand.Render(types), "Value");
			CodeExpression expr1 = new CodeArgumentReferenceExpression("point");
			return (
				new CodeMethodInvokeExpression(
					new CodePropertyReferenceExpression(
						new CodeMethodInvokeExpression(
							typeExpr0,
							"Read",
							new CodeExpression[]{ expr0 }),
						"Invoke"),
					"Invoke",
					new CodeExpression[]{ expr1 }));
		}

		/// <summary>
		/// Write the value expression.
		/// </summary>
		/// <param name="types">the simulation code types</param>
		/// <param name="operand">the underlying expression</param>
		public static CodeExpression BuildPointValueExpression(SimulationCodeTypes types, IFloorOperator operand)
		{
			// Unlike BuildPointReadInvokeExpression, this emits no Read or Invoke and only renders
			// the operand with RenderAlt.
			return operand.RenderAlt(types);
		}
	}
}
