/*
 * String literal node whose text form is the value in double quotes, with backslash, tab, carriage
 * return, newline and quote escaped.
 */
using Core;

namespace Blocks
{
    /// <summary>
    /// Represents a string literal.
    /// </summary>
    public class StringLiteral : Node
    {
        public string Value { get; }

        public StringLiteral(SourceSpan span, string value) : base(span)
        {
            Value = value;
        }

        public override string ToString()
        {
            // Backslashes are escaped first; done later, the backslash of each added \t or \n
            // would be doubled too. A value a\b becomes "a\\b".
            return "\"" + Value.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n").Replace("\"", "\\\"") + "\"";
        }
    }
}
