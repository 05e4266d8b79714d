/*
 * Syntax node for a block run under a time limit with a fallback transfer target, rendered as
 * "Block.timeout(body, limit, otherwise transfer(fallback))", with each part's own text in its
 * slot.
 */
using Core;

namespace Blocks
{
    /// <summary>
    /// Represents a timeout block.
    /// </summary>
    public class TimeoutBlock : Node
    {
        public Node Body { get; }

        public Node Limit { get; }

        public Node Fallback { get; }

        public TimeoutBlock(SourceSpan span, Node body, Node limit, Node fallback) : base(span)
        {
            Body = body;
            Limit = limit;
            Fallback = fallback;
        }

        public override string ToString()
        {
            return "Block.timeout(" + Body.ToString() + ", " + Limit.ToString() + ", otherwise transfer(" + Fallback.ToString() + "))";
        }
    }
}
