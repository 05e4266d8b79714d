/*
 * Syntax node for a stock definition that takes a phase and unpacks a StockParts holder into
 * read-only properties; its text form shows only the head, as "stock h {...}".
 */
using Core;

namespace Blocks
{
    /// <summary>
    /// Represents a stock.
    /// </summary>
    public class Stock : Node
    {
        public Stock(SourceSpan span, Phase definition, StockParts parts) : base(span)
        {
            Definition = definition;
            // Each field of parts is read once here. Later assignments to the parts object do not
            // reach this node, but the arrays themselves are shared, not copied.
            Head = parts.Head;
            Items = parts.Items;
            Keys = parts.Keys;
            Values = parts.Values;
            Tails = parts.Tails;
            Ends = parts.Ends;
            Last = parts.Last;
        }

        public Phase Definition { get; }

        public Node Head { get; }

        public Node[] Items { get; }

        public Node[] Keys { get; }

        public Node[] Values { get; }

        public Node[] Tails { get; }

        public Node[] Ends { get; }

        public Node Last { get; }

        public override string ToString()
        {
            return "stock " + Head?.ToString() + " {...}";
        }
    }
}
