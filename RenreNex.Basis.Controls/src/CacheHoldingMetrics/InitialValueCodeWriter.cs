using System.CodeDom;

using Model;
using ModelGraph;
using CacheMetricExpressions;

namespace CacheHoldingMetrics
{
	/// <summary>
	/// Translates reading the initial value of a reference.
	/// </summary>
	public class InitialValueCodeWriter : CodeGenBase
	{
		/// <summary>
		/// Write RefModule.InitialValue(operand.Value): the value the reference was created with,
		/// whatever was written to it since.
		/// </summary>
		/// <param name="types">the simulation code types</param>
		/// <param name="operand">the reference expression</param>
		public static CodeExpression CreateInitialValue(SimulationCodeTypes types, IFloorOperator operand)
		{
			CodeExpression reference = new CodePropertyReferenceExpression(operand.Render(types), "Value");
			return new CodeMethodInvokeExpression(types.RefModuleExpression(), "InitialValue", reference);
		}
	}
}
