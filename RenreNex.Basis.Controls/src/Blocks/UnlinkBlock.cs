/*
 * Syntax node holding a target, a transfer node and a condition, rendered as "Block.unlink(target,
 * transfer(t) if cond)", with each part printed through its own ToString.
 */
using Core;

namespace Blocks
{
    /// <summary>
    /// Represents an unlinking block.
    /// </summary>
    public class UnlinkBlock : Node
    {
        public Node Target { get; }

        public Node Transfer { get; }

        public Node Condition { get; }

        public UnlinkBlock(SourceSpan span, Node target, Node transfer, Node condition) : base(span)
        {
            Target = target;
            Transfer = transfer;
            Condition = condition;
        }

        public override string ToString()
        {
            return "Block.unlink(" + Target.ToString() + ", transfer(" + Transfer.ToString() + ") if " + Condition.ToString() + ")";
        }
    }
}
