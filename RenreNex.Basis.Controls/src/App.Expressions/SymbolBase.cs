namespace App.Expressions
{
	/// <summary>
	/// A terminal symbol of the modelling language that stands at a place of the source text: a
	/// name or the end of the text, told apart by its kind.
	/// </summary>
	public abstract class SymbolBase : global::Core.SourceElement
	{
		/// <summary>
		/// The kind of a name.
		/// </summary>
		public const int IdentifierKind = 1;

		/// <summary>
		/// The kind of the end of the text.
		/// </summary>
		public const int EndKind = 2;

		private readonly global::Core.SourceSpan brand;
		private readonly int kind;

		protected SymbolBase(global::Core.SourceSpan brand, int kind)
		{
			this.brand = brand;
			this.kind = kind;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public global::Core.SourceSpan Span()
		{
			return this.brand;
		}
	}
}
