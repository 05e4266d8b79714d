namespace CacheMetricExpressions
{
	/// <summary>
	/// The code of a signal value.
	/// </summary>
	public interface ExpressionBase : global::Core.ICodeGenerator
	{
		System.CodeDom.CodeExpression GetPlainExpression(global::Core2.SimulationCodeTypes types);

		System.CodeDom.CodeExpression Render(global::Core2.SimulationCodeTypes types) => GetPlainExpression(types);
	}
}
