using System.CodeDom;

using ModelGraph;
using CacheMetricExpressions;
using Model;

namespace App.Generators
{
	/// <summary>
	/// Provides an implementation of translating the random Erlang function.
	/// </summary>
	public class ErlangMapCodeBuilder: CodeGenBase
	{
		/// <summary>
		/// Translate the floating-point expression.
		/// </summary>
		public static CodeExpression CreateErlangMapCall(
			SimulationCodeTypes context,
			IRoundOperator shapeParameter,
			IRoundOperator scaleParameter)
		{
			// Arguments go in shape then scale order; scale uses RenderNegated just as it does in
			// ErlangNextCodeBuilder, so both paths render the parameters alike.
			return
				new CodeMethodInvokeExpression(
					context.StreamExtraModuleExpression(),
					"RandomErlangMap",
					shapeParameter.Render5(context),
					scaleParameter.RenderNegated(context));
		}
	}
}
