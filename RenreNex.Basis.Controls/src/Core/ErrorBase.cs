using System;

namespace Core
{
	/// <summary>
	/// An error found in the source text of a model definition, with the place where it stands.
	/// </summary>
	public class ErrorBase : Exception, SourceElement
	{
		private readonly SourceSpan span;

		public ErrorBase(SourceSpan span, string message)
			: base(message)
		{
			this.span = span;
		}

		public ErrorBase(SourceSpan span, string message, Exception innerException)
			: base(message, innerException)
		{
			this.span = span;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public SourceSpan Span()
		{
			return this.span;
		}
	}
}
