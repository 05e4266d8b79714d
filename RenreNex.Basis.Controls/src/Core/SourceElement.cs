namespace Core
{
	/// <summary>
	/// An element of the syntax tree that knows where it stands in the source text.
	/// </summary>
	public interface SourceElement
	{
		[System.Runtime.CompilerServices.SpecialName]
		SourceSpan Span();
	}
}
