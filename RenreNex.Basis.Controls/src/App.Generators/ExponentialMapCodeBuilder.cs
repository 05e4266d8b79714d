using System.CodeDom;

using ModelGraph;
using CacheMetricExpressions;
using Model;

namespace App.Generators
{
	/// <summary>
	/// Provides an implementation of translating the random exponential function.
	/// </summary>
	public class ExponentialMapCodeBuilder: CodeGenBase
	{
		/// <summary>
		/// Translate the floating-point expression.
		/// </summary>
		public static CodeExpression CreateExponentialMapCall(
			SimulationCodeTypes context,
			IRoundOperator rate)
		{
			// Same stream module as the Erlang map call, with a single Render5 rate argument.
			return
				new CodeMethodInvokeExpression(
					context.StreamExtraModuleExpression(),
					"RandomExponentialMap",
					rate.Render5(context));
		}
	}
}
