using System;
using System.Collections.Generic;
using System.Globalization;
using Blocks;
using CodeDomAdapters;
using Model;

namespace Core
{
	/// <summary>
	/// Reads the equation of a variable of the model into the syntax tree of the modelling
	/// language: numbers, names (keywords and built-in functions among them, as the keyword table
	/// knows them), calls of functions, the arithmetic, comparison and logical operators, and the
	/// conditional phrase.
	/// </summary>
	/// <remarks>
	/// equation := expr
	/// expr     := or ('>>>' or)*
	/// or       := and ('or' and)*
	/// and      := not ('and' not)*
	/// not      := 'not' not | compare
	/// compare  := sum (('==' | '!=' | '&lt;' | '&lt;=' | '&gt;' | '&gt;=') sum)*
	/// sum      := product (('+' | '-') product)*
	/// product  := unary (('*' | '/') unary)*
	/// unary    := ('-' | '+') unary | power
	/// power    := primary ('^' unary)?
	/// primary  := number | name ('(' (arg (',' arg)*)? ')')* element* | '(' expr (',' expr)* ')' | 'if' ...
	///           | '[' expr '|' name '&lt;-' expr '..' expr (',' name '&lt;-' expr '..' expr)* ']' element*
	///           | 'do!' or
	/// element  := '[' expr (',' expr)* ']'
	/// arg      := name '=' expr | expr ('&lt;-' expr | 'via' expr | 'if' expr)?
	/// An array in brackets is an item over the ranges of its indexes, [ i * 2 | i &lt;- 1..5 ];
	/// indexes in brackets after an array take its element.
	/// A list in brackets is a point of a table, table((x1, y1), (x2, y2)); a call of a call,
	/// table(...)(x), applies the function that the first call makes. A negated number is a
	/// negative literal, another negated term is 0 minus the term; not x is the call not (x) and
	/// x ^ y the call power (x, y). The process forms compose blocks, b1 >>> b2, and take in their
	/// arguments the named flags of a preemption (priorityMode=f1), an assignment of an attribute
	/// or a reference (transact.a &lt;- v, ref(r) &lt;- v), and a transfer via an attribute or under
	/// a condition (transfer(b) via transact.a, transfer(b) if e).
	/// </remarks>
	public class EquationParser
	{
		private static readonly string[] Symbols = { ">>>", "==", "!=", "<=", ">=", "<-", "..", "+", "-", "*", "/", "^", "(", ")", ",", "<", ">", "[", "]", "|", "=" };

		private readonly string text;
		private readonly List<LexicalToken> tokens = new List<LexicalToken>();
		private int position;

		private EquationParser(string text)
		{
			this.text = text;
		}

		/// <summary>
		/// Return the syntax tree of the equation, or throw the error (an ErrorBase with its place
		/// in the text) that stops its reading.
		/// </summary>
		public static Expr Parse(string text)
		{
			EquationParser parser = new EquationParser(text ?? "");
			parser.Scan();
			Expr result = parser.ParseExpression();
			if (!parser.Current.IsEnd())
			{
				throw new InvalidTokenError(parser.Current.Span(), parser.Current);
			}
			return result;
		}

		/// <summary>
		/// Return the names that the syntax tree refers to, keywords and functions excluded, each
		/// once, in the order they first appear.
		/// </summary>
		public static IList<NamedBinding> CollectNames(Expr tree)
		{
			List<NamedBinding> names = new List<NamedBinding>();
			CollectNames(tree, names, new HashSet<string>());
			return names;
		}

		private static void CollectNames(Expr tree, List<NamedBinding> names, HashSet<string> seen)
		{
			if (tree is NamedBinding name)
			{
				if (name.GetBinding() == TokenKind.Value0 && !name.GetName().StartsWith("transact.", StringComparison.Ordinal) && seen.Add(name.GetName()))
				{
					names.Add(name);
				}
			}
			else if (tree is BinaryExpression binary)
			{
				CollectNames(binary.Left, names, seen);
				CollectNames(binary.Right, names, seen);
			}
			else if (tree is Conditional conditional)
			{
				CollectNames(conditional.Condition, names, seen);
				CollectNames(conditional.ThenBranch, names, seen);
				CollectNames(conditional.ElseBranch, names, seen);
			}
			else if (tree is Application application)
			{
				CollectNames(application.Function, names, seen);
				CollectNames(application.Argument, names, seen);
			}
			else if (tree is IndexedAccess element)
			{
				CollectNames((Expr)element.Source, names, seen);
				foreach (Node index in IndexesOf(element))
				{
					CollectNames((Expr)index, names, seen);
				}
			}
			else if (tree is Sequence array)
			{
				// The names of the indexes stand for no variable in the item of the array.
				HashSet<string> bound = new HashSet<string>(seen);
				for (int i = 1; i < array.Items.Length; i++)
				{
					Update index = (Update)array.Items[i];
					CollectNames((Expr)((RangeExpr)index.Value).Low, names, seen);
					CollectNames((Expr)((RangeExpr)index.Value).High, names, seen);
					bound.Add(((NamedBinding)index.Target).GetName());
				}
				CollectNames(array.Items[0], names, bound);
				foreach (NamedBinding found in names)
				{
					seen.Add(found.GetName());
				}
			}
			else if (tree is ExpressionList list)
			{
				foreach (Expr item in list.Items)
				{
					CollectNames(item, names, seen);
				}
			}
			else if (tree is DoExpression action)
			{
				CollectNames(action.Operand, names, seen);
			}
			else if (tree is Update update)
			{
				CollectNames(update.Target, names, seen);
				CollectNames(update.Value, names, seen);
			}
			else if (tree is Connection connection)
			{
				CollectNames(connection.Source, names, seen);
				CollectNames(connection.Target, names, seen);
			}
			else if (tree is Assignment flag)
			{
				CollectNames(flag.Value, names, seen);
			}
		}

		/// <summary>
		/// Return the indexes of an element of an array, one or several.
		/// </summary>
		public static Node[] IndexesOf(IndexedAccess element)
		{
			return element.Index is ArrayNode indexes ? indexes.GetItems() : new Node[] { element.Index };
		}

		#region Scanner

		private void Scan()
		{
			int i = 0;
			while (true)
			{
				while (i < text.Length && char.IsWhiteSpace(text[i]))
				{
					i++;
				}
				if (i == text.Length)
				{
					tokens.Add(new LexicalToken(new SourceSpan(i, i), ""));
					return;
				}
				int start = i;
				char c = text[i];
				if (char.IsDigit(c) || (c == '.' && i + 1 < text.Length && char.IsDigit(text[i + 1])))
				{
					i = ScanNumber(i);
				}
				else if (char.IsLetter(c) || c == '_')
				{
					i = ScanName(i);
					if (string.CompareOrdinal(text, start, "do!", 0, 3) == 0 && i == start + 2)
					{
						i++;
					}
					// A dotted name, such as a name of a subdomain's variable, is one token.
					while (i + 1 < text.Length && text[i] == '.' && (char.IsLetter(text[i + 1]) || text[i + 1] == '_'))
					{
						i = ScanName(i + 1);
					}
				}
				else
				{
					string symbol = null;
					foreach (string s in Symbols)
					{
						if (string.CompareOrdinal(text, i, s, 0, s.Length) == 0)
						{
							symbol = s;
							break;
						}
					}
					if (symbol == null)
					{
						LexicalToken invalid = new LexicalToken(new SourceSpan(i, i + 1), text.Substring(i, 1));
						throw new InvalidTokenError(invalid.Span(), invalid);
					}
					i += symbol.Length;
				}
				tokens.Add(new LexicalToken(new SourceSpan(start, i), text.Substring(start, i - start)));
			}
		}

		private int ScanNumber(int i)
		{
			while (i < text.Length && char.IsDigit(text[i]))
			{
				i++;
			}
			// The dots of a range, 1..N, follow a number and are no decimal point.
			if (i < text.Length && text[i] == '.' && (i + 1 == text.Length || text[i + 1] != '.'))
			{
				i++;
				while (i < text.Length && char.IsDigit(text[i]))
				{
					i++;
				}
			}
			// An exponent is read only when digits follow it, so "2e" is the number 2 and the name e.
			if (i < text.Length && (text[i] == 'e' || text[i] == 'E'))
			{
				int j = i + 1;
				if (j < text.Length && (text[j] == '+' || text[j] == '-'))
				{
					j++;
				}
				if (j < text.Length && char.IsDigit(text[j]))
				{
					i = j;
					while (i < text.Length && char.IsDigit(text[i]))
					{
						i++;
					}
				}
			}
			return i;
		}

		private int ScanName(int i)
		{
			while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_'))
			{
				i++;
			}
			return i;
		}

		#endregion

		#region Parser

		private LexicalToken Current
		{
			get
			{
				return tokens[position];
			}
		}

		private LexicalToken Next()
		{
			LexicalToken token = tokens[position];
			if (!token.IsEnd())
			{
				position++;
			}
			return token;
		}

		private bool Accept(string value)
		{
			if (Current.Is(value))
			{
				position++;
				return true;
			}
			return false;
		}

		private static SourceSpan Join(Node first, Node last)
		{
			return new SourceSpan(first.Span().Start, last.Span().End);
		}

		private Expr ParseExpression()
		{
			Expr left = ParseOr();
			while (Accept(">>>"))
			{
				Expr right = ParseOr();
				left = new BinaryExpression(Join(left, right), Channel.EtaAlt, left, right);
			}
			return left;
		}

		/// <summary>
		/// An argument of a call: a named flag, an assignment, a transfer via an attribute or under
		/// a condition, or an expression.
		/// </summary>
		private Expr ParseArgument()
		{
			if (Current.IsName() && tokens[position + 1].Is("="))
			{
				LexicalToken name = Next();
				Next();
				Expr flag = ParseExpression();
				return new Assignment(new SourceSpan(name.Span().Start, flag.Span().End), name.Text(), flag);
			}
			Expr argument = ParseExpression();
			if (Accept("<-"))
			{
				Expr value = ParseExpression();
				return new Update(Join(argument, value), argument, value);
			}
			if (Accept("via"))
			{
				Expr attribute = ParseExpression();
				return new Connection(Join(argument, attribute), attribute, argument);
			}
			if (Accept("if"))
			{
				Expr condition = ParseExpression();
				return new Conditional(Join(argument, condition), condition, argument, null);
			}
			return argument;
		}

		private Expr ParseOr()
		{
			Expr left = ParseAnd();
			while (Accept("or"))
			{
				Expr right = ParseAnd();
				left = new BinaryExpression(Join(left, right), Channel.Epsilon, left, right);
			}
			return left;
		}

		private Expr ParseAnd()
		{
			Expr left = ParseNot();
			while (Accept("and"))
			{
				Expr right = ParseNot();
				left = new BinaryExpression(Join(left, right), Channel.DeltaAlt, left, right);
			}
			return left;
		}

		private Expr ParseNot()
		{
			if (Current.Is("not"))
			{
				LexicalToken word = Next();
				Expr operand = ParseNot();
				return new Application(new SourceSpan(word.Span().Start, operand.Span().End), new NamedBinding(word.Span(), word.Text()), operand);
			}
			return ParseComparison();
		}

		private Expr ParseComparison()
		{
			Expr left = ParseSum();
			while (true)
			{
				Channel op;
				if (Accept("=="))
				{
					op = Channel.GammaAlt;
				}
				else if (Accept("!="))
				{
					op = Channel.Delta;
				}
				else if (Accept("<="))
				{
					op = Channel.Zeta;
				}
				else if (Accept(">="))
				{
					op = Channel.Eta;
				}
				else if (Accept("<"))
				{
					op = Channel.EpsilonAlt;
				}
				else if (Accept(">"))
				{
					op = Channel.ZetaAlt;
				}
				else
				{
					return left;
				}
				Expr right = ParseSum();
				left = new BinaryExpression(Join(left, right), op, left, right);
			}
		}

		private Expr ParseSum()
		{
			Expr left = ParseProduct();
			while (true)
			{
				Channel op;
				if (Accept("+"))
				{
					op = Channel.Alpha;
				}
				else if (Accept("-"))
				{
					op = Channel.AlphaAlt;
				}
				else
				{
					return left;
				}
				Expr right = ParseProduct();
				left = new BinaryExpression(Join(left, right), op, left, right);
			}
		}

		private Expr ParseProduct()
		{
			Expr left = ParseUnary();
			while (true)
			{
				Channel op;
				if (Accept("*"))
				{
					op = Channel.Beta;
				}
				else if (Accept("/"))
				{
					op = Channel.BetaAlt;
				}
				else
				{
					return left;
				}
				Expr right = ParseUnary();
				left = new BinaryExpression(Join(left, right), op, left, right);
			}
		}

		private Expr ParseUnary()
		{
			if (Current.Is("-"))
			{
				LexicalToken sign = Next();
				Expr operand = ParseUnary();
				SourceSpan span = new SourceSpan(sign.Span().Start, operand.Span().End);
				if (operand is DoubleLiteral number)
				{
					return new DoubleLiteral(span, -number.Value);
				}
				if (operand is IntegerLiteral integer)
				{
					return new IntegerLiteral(span, -integer.Value);
				}
				return new BinaryExpression(span, Channel.AlphaAlt, new IntegerLiteral(sign.Span(), 0), operand);
			}
			if (Accept("+"))
			{
				return ParseUnary();
			}
			return ParsePower();
		}

		private Expr ParsePower()
		{
			Expr left = ParsePrimary();
			if (Current.Is("^"))
			{
				LexicalToken caret = Next();
				Expr right = ParseUnary();
				SourceSpan span = Join(left, right);
				return new Application(span, new NamedBinding(caret.Span(), KeywordTable.GetKeyword(TokenKind.Value35)), new ExpressionList(span, new Expr[] { left, right }));
			}
			return left;
		}

		private Expr ParsePrimary()
		{
			LexicalToken token = Current;
			if (token.IsEnd())
			{
				throw new IncompleteExpressionError(token.Span());
			}
			if (token.IsNumber())
			{
				Next();
				return ParseNumber(token);
			}
			if (token.Is("("))
			{
				Next();
				List<Expr> items = new List<Expr>();
				do
				{
					items.Add(ParseExpression());
				}
				while (Accept(","));
				LexicalToken right = Current;
				if (!Accept(")"))
				{
					throw new ExpectedRightParenthesisError(Current.Span());
				}
				return items.Count == 1 ? items[0] : new ExpressionList(new SourceSpan(token.Span().Start, right.Span().End), items.ToArray());
			}
			if (token.Is("do!"))
			{
				Next();
				Expr action = ParseOr();
				return new DoExpression(new SourceSpan(token.Span().Start, action.Span().End), action);
			}
			if (token.Is("["))
			{
				Next();
				return ParseElements(token, ParseArray(token));
			}
			if (token.Is("if"))
			{
				Next();
				Expr condition = ParseExpression();
				if (!Accept("then"))
				{
					throw new MissingThenError(Current.Span());
				}
				Expr thenBranch = ParseExpression();
				if (!Accept("else"))
				{
					throw new ExpectedElseError(Current.Span());
				}
				Expr elseBranch = ParseExpression();
				return new Conditional(new SourceSpan(token.Span().Start, elseBranch.Span().End), condition, thenBranch, elseBranch);
			}
			if (token.IsName() && !IsReservedWord(token.Text()))
			{
				Next();
				Expr call = new NamedBinding(token.Span(), token.Text());
				while (Current.Is("("))
				{
					LexicalToken open = Next();
					List<Expr> arguments = new List<Expr>();
					if (!Current.Is(")"))
					{
						do
						{
							arguments.Add(ParseArgument());
						}
						while (Accept(","));
					}
					LexicalToken close = Current;
					if (!Accept(")"))
					{
						throw new ExpectedRightParenthesisError(close.Span());
					}
					SourceSpan span = new SourceSpan(token.Span().Start, close.Span().End);
					Expr argument = arguments.Count == 1 ? arguments[0] : new ExpressionList(new SourceSpan(open.Span().Start, close.Span().End), arguments.ToArray());
					call = new Application(span, call, argument);
				}
				return ParseElements(token, call);
			}
			throw new InvalidTokenError(token.Span(), token);
		}

		/// <summary>
		/// Read the indexes in brackets, if any, that take an element of the array.
		/// </summary>
		private Expr ParseElements(LexicalToken first, Expr array)
		{
			while (Current.Is("["))
			{
				Next();
				List<Expr> indexes = new List<Expr>();
				do
				{
					indexes.Add(ParseExpression());
				}
				while (Accept(","));
				LexicalToken close = Current;
				if (!Accept("]"))
				{
					throw new ExpectedBracketError(close.Span());
				}
				array = new IndexedAccess(new SourceSpan(first.Span().Start, close.Span().End), array, indexes.Count == 1 ? indexes[0] : new ArrayNode(Join(indexes[0], indexes[indexes.Count - 1]), indexes.ToArray()));
			}
			return array;
		}

		/// <summary>
		/// Read the array [ f(i1, ..., iM) | i1 &lt;- l1..h1, ..., iM &lt;- lM..hM ] after its left
		/// bracket: the sequence of its item and the updates of its indexes by their ranges.
		/// </summary>
		private Expr ParseArray(LexicalToken open)
		{
			List<Expr> parts = new List<Expr> { ParseExpression() };
			if (!Accept("|"))
			{
				throw new InvalidTokenError(Current.Span(), Current);
			}
			do
			{
				LexicalToken index = Current;
				if (!index.IsName() || KeywordTable.GetToken(index.Text()) != TokenKind.Value0)
				{
					throw new ExpectedNameError(index.Span());
				}
				Next();
				if (!Accept("<-"))
				{
					throw new ExpectedLeftArrowError(Current.Span());
				}
				Expr low = ParseExpression();
				if (!Accept(".."))
				{
					throw new InvalidTokenError(Current.Span(), Current);
				}
				Expr high = ParseExpression();
				parts.Add(new Update(new SourceSpan(index.Span().Start, high.Span().End), new NamedBinding(index.Span(), index.Text()), new RangeExpr(Join(low, high), low, high)));
			}
			while (Accept(","));
			LexicalToken close = Current;
			if (!Accept("]"))
			{
				throw new ExpectedBracketError(close.Span());
			}
			return new Sequence(new SourceSpan(open.Span().Start, close.Span().End), Placeholder.Empty, parts.ToArray());
		}

		/// <summary>
		/// Return whether the word is one of the words of the phrases, which stand for no value.
		/// </summary>
		private static bool IsReservedWord(string word)
		{
			return word == "then" || word == "else" || word == "and" || word == "or" || word == "not";
		}

		private static Expr ParseNumber(LexicalToken token)
		{
			string digits = token.Text();
			if (digits.IndexOfAny(new char[] { '.', 'e', 'E' }) < 0)
			{
				int integer;
				if (int.TryParse(digits, NumberStyles.None, CultureInfo.InvariantCulture, out integer))
				{
					return new IntegerLiteral(token.Span(), integer);
				}
			}
			double value;
			if (!double.TryParse(digits, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			{
				throw new ParseError(token.Span(), "Invalid number " + digits);
			}
			return new DoubleLiteral(token.Span(), value);
		}

		#endregion
	}
}
