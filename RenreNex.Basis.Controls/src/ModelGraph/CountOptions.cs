namespace ModelGraph
{
	/// <summary>
	/// A part of the model graph: a unit, an expression or a code generator.
	/// </summary>
	public interface CountOptions<T>
	{
	}
}
