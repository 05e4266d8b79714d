namespace CacheMetricExpressions
{
	/// <summary>
	/// The code of a signal value.
	/// </summary>
	public interface ExpressionBase : global::Core.ICodeGenerator
	{
		System.CodeDom.CodeExpression GetPlainExpression(global::ModelGraph.SimulationCodeTypes types);

		System.CodeDom.CodeExpression Render(global::ModelGraph.SimulationCodeTypes types) => GetPlainExpression(types);
	}
}
