namespace Core
{
	/// <summary>
	/// A code expression made for a unit of the model. The operator interfaces that extend it
	/// (CacheMetricExpressions.IRoundOperator, IAddOperator, ...) render it as CodeDom.
	/// </summary>
	public interface ICodeGenerator
	{
	}
}
