namespace Core
{
	/// <summary>
	/// A token read from the source text of an equation: a number, a name, a symbol, or the end of
	/// the text (an empty token), with the place where it stands.
	/// </summary>
	public class LexicalToken : SourceElement
	{
		private readonly SourceSpan span;
		private readonly string text;

		public LexicalToken(SourceSpan span, string text)
		{
			this.span = span;
			this.text = text;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public SourceSpan Span()
		{
			return this.span;
		}

		/// <summary>
		/// Return the text of the token as it was read.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public string Text()
		{
			return this.text;
		}

		/// <summary>
		/// Return whether the token stands for the end of the text.
		/// </summary>
		public bool IsEnd()
		{
			return this.text.Length == 0;
		}

		/// <summary>
		/// Return whether the token is a number.
		/// </summary>
		public bool IsNumber()
		{
			return this.text.Length > 0 && char.IsDigit(this.text[this.text[0] == '.' && this.text.Length > 1 ? 1 : 0]);
		}

		/// <summary>
		/// Return whether the token is a name, a keyword included.
		/// </summary>
		public bool IsName()
		{
			return this.text.Length > 0 && (char.IsLetter(this.text[0]) || this.text[0] == '_');
		}

		/// <summary>
		/// Return whether the token is the specified symbol or word.
		/// </summary>
		public bool Is(string value)
		{
			return this.text == value;
		}

		public override string ToString()
		{
			return this.text;
		}
	}
}
