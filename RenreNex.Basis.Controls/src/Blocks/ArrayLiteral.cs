/*
 * Syntax node for an array literal that keeps its item nodes as given; its text form is always
 * "{...}", whatever the items are.
 */
using Core;

namespace Blocks
{
    /// <summary>
    /// Represents an array literal.
    /// </summary>
    public class ArrayLiteral : Node
    {
        public Node[] Items { get; }

        public ArrayLiteral(SourceSpan span, Node[] items) : base(span)
        {
            Items = items;
        }

        public override string ToString()
        {
            return "{...}";
        }
    }
}
