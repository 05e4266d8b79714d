using App.Tree;

namespace Factories
{
	/// <summary>
	/// This class represents arguments of the corresponding event.
	/// </summary>
	public class ArgumentIndexEventArgs : LexemeEventArgs
	{
		private int i;
		
		/// <summary>
		/// Return the value.
		/// </summary>
		public new int Subject
		{
			get
			{
				return i;
			}
		}
	
		/// <summary>
		/// Initializes a new instance of the class with specified arguments.
		/// </summary>
		public ArgumentIndexEventArgs(Lexeme lexeme, int value) : base(lexeme)
		{
			i = value;
		}
	}
}
