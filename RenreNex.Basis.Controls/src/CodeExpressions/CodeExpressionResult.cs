namespace CodeExpressions
{
	/// <summary>
	/// The code expression that an expression emits; the emitter that reads it casts it to the
	/// form it needs.
	/// </summary>
	public interface CodeExpressionResult
	{
	}
}
