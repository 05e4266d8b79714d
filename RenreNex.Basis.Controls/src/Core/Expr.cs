namespace Core
{
	/// <summary>
	/// A phrase of the model language in the syntax tree.
	/// </summary>
	public abstract class Expr : Node
	{
		protected Expr(SourceSpan span)
			: base(span)
		{
		}

		/// <summary>
		/// Return the source code of the phrase as it stands inside parentheses; a list prints
		/// without its own brackets.
		/// </summary>
		public virtual string ToInlineString()
		{
			return this.ToString();
		}
	}
}
