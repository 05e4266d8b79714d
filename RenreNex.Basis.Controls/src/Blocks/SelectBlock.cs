/*
 * Syntax node for a conditional choice between a then branch and an else branch, rendered as
 * "Block.select (if c then a else b)"; any null part leaves an empty gap in that text.
 */
using Core;

namespace Blocks
{
    /// <summary>
    /// Represents a selecting block.
    /// </summary>
    public class SelectBlock : Node
    {
        public Node Condition { get; }

        public Node Then { get; }

        public Node Else { get; }

        public SelectBlock(SourceSpan span, Node condition, Node then, Node otherwise) : base(span)
        {
            Condition = condition;
            Then = then;
            Else = otherwise;
        }

        public override string ToString()
        {
            return "Block.select (if " + Condition?.ToString() + " then " + Then?.ToString() + " else " + Else?.ToString() + ")";
        }
    }
}
