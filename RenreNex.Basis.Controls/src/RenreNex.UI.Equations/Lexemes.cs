/*
 * Builds one shared Lexeme for each keypad key once, when the static fields are first initialized,
 * through one of two factory methods. Each lexeme's Name and Value hold the same text, and
 * MarkReadOnly is called only after every property is set. CreateSymbol and CreateOperator differ
 * only in whether PadWithSpaces is set.
 */
using App;

namespace RenreNex.UI.Equations
{
	/// <summary>
	/// The lexemes of the keypad: the digits, brackets, separators and operators of the equations,
	/// each inserted as it is shown. The word and comparison operators are padded with spaces.
	/// </summary>
	public static class Lexemes
	{
		public static readonly Lexeme OpenParen = CreateSymbol("(");
		public static readonly Lexeme CloseParen = CreateSymbol(")");
		public static readonly Lexeme Zero = CreateSymbol("0");
		public static readonly Lexeme One = CreateSymbol("1");
		public static readonly Lexeme Two = CreateSymbol("2");
		public static readonly Lexeme Three = CreateSymbol("3");
		public static readonly Lexeme Four = CreateSymbol("4");
		public static readonly Lexeme Five = CreateSymbol("5");
		public static readonly Lexeme Six = CreateSymbol("6");
		public static readonly Lexeme Seven = CreateSymbol("7");
		public static readonly Lexeme Eight = CreateSymbol("8");
		public static readonly Lexeme Nine = CreateSymbol("9");
		public static readonly Lexeme Comma = CreateSymbol(",");
		public static readonly Lexeme Dot = CreateSymbol(".");
		/// <summary>
		/// The space key is a plain symbol whose text is a single space, so it is not padded.
		/// </summary>
		public static readonly Lexeme Space = CreateSymbol(" ");
		public static readonly Lexeme Power = CreateSymbol("^");
		public static readonly Lexeme Multiply = CreateSymbol("*");
		public static readonly Lexeme Divide = CreateSymbol("/");
		public static readonly Lexeme Plus = CreateSymbol("+");
		public static readonly Lexeme Minus = CreateSymbol("-");
		/// <summary>
		/// From here on every lexeme comes from CreateOperator, so each has PadWithSpaces set.
		/// </summary>
		public static readonly Lexeme Not = CreateOperator("not");
		public static readonly Lexeme And = CreateOperator("and");
		public static readonly Lexeme Or = CreateOperator("or");
		/// <summary>
		/// The bar is made with CreateOperator, so it is padded like the word operators, unlike the
		/// single-character symbols above.
		/// </summary>
		public static readonly Lexeme Bar = CreateOperator("|");
		public static readonly Lexeme Equal = CreateOperator("==");
		public static readonly Lexeme NotEqual = CreateOperator("!=");
		public static readonly Lexeme Less = CreateOperator("<");
		public static readonly Lexeme LessOrEqual = CreateOperator("<=");
		public static readonly Lexeme Greater = CreateOperator(">");
		public static readonly Lexeme GreaterOrEqual = CreateOperator(">=");

		/// <summary>
		/// The shown text serves as both Name and Value, with no padding.
		/// </summary>
		private static Lexeme CreateSymbol(string text)
		{
			Lexeme lexeme = new Lexeme();
			lexeme.Name = text;
			lexeme.Value = text;
			lexeme.MarkReadOnly();
			return lexeme;
		}

		private static Lexeme CreateOperator(string text)
		{
			Lexeme lexeme = new Lexeme();
			lexeme.Name = text;
			lexeme.Value = text;
			// This property is set before MarkReadOnly, in the same order as Name and Value.
			lexeme.PadWithSpaces = true;
			lexeme.MarkReadOnly();
			return lexeme;
		}
	}
}
