namespace ExpressionCompilation
{
	/// <summary>
	/// A code expression that can be passed as an argument of the generated code.
	/// </summary>
	public interface ArgumentExpression
	{
	}
}
