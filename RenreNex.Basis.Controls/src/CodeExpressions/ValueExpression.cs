namespace CodeExpressions
{
	/// <summary>
	/// The code expression that an operand or an expression node makes for the generated model.
	/// Each kind of value (a scalar, a statistics, a resource, a stream...) has its own form, so a
	/// caller casts it to the form it reads.
	/// </summary>
	public interface ValueExpression
	{
	}
}
