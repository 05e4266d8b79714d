namespace Model
{
	/// <summary>
	/// A lexeme of the modelling language: the word or symbol as it was read, and its kind.
	/// </summary>
	public abstract class Token
	{
		private readonly string word;
		private readonly global::Core.SlotId args;

		protected Token(string word, global::Core.SlotId args)
		{
			this.word = word;
			this.args = args;
		}

		/// <summary>
		/// Return the word or symbol of the lexeme.
		/// </summary>
		public string A()
		{
			return this.word;
		}

		/// <summary>
		/// Get the kind of the lexeme.
		/// </summary>
		public global::Core.SlotId Args
		{
			get
			{
				return this.args;
			}
		}
	}
}
