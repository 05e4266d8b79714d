/*
 * Expression node for a range between a low and a high bound, rendered as "low .. high"; a missing
 * bound renders as empty text, as in "1 .. ".
 */
using Core;

namespace Blocks
{
    /// <summary>
    /// Represents a range.
    /// </summary>
    public class RangeExpr : Expr
    {
        public Node Low { get; }

        public Node High { get; }

        public RangeExpr(SourceSpan span, Node low, Node high) : base(span)
        {
            Low = low;
            High = high;
        }

        public override string ToString()
        {
            return Low?.ToString() + " .. " + High?.ToString();
        }
    }
}
