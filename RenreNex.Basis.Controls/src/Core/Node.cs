namespace Core
{
	/// <summary>
	/// A node of the syntax tree of a model definition: a declaration, a block or a statement.
	/// </summary>
	public abstract class Node : SourceElement
	{
		private readonly SourceSpan span;

		protected Node(SourceSpan span)
		{
			this.span = span;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public SourceSpan Span()
		{
			return this.span;
		}

		/// <summary>
		/// Return the source code of the node as it stands inside an enclosing phrase.
		/// </summary>
		public virtual string ToText()
		{
			return this.ToString();
		}
	}
}
