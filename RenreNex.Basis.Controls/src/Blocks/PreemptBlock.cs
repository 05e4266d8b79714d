/*
 * Syntax node for a preempting block: a condition plus a priority mode, a removal mode, a transfer
 * target and a via name. Its text form prints the condition and then only the optional parts that
 * are set.
 */
using System.Text;

using Core;

namespace Blocks
{
    /// <summary>
    /// Represents a preempting block.
    /// </summary>
    public class PreemptBlock : Node
    {
        public PreemptBlock(SourceSpan span, Node condition, Node priority, Node removal, Node transfer, string via) : base(span)
        {
            Condition = condition;
            Priority = priority;
            Removal = removal;
            Transfer = transfer;
            Via = via;
        }

        public Node Condition { get; }

        public Node Priority { get; }

        public Node Removal { get; }

        public Node Transfer { get; }

        public string Via { get; }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // With condition c, priority p and transfer t via q, the result is "Block.preempt(c,
            // priorityMode=p, transfer(t) via transact.q)".
            sb.Append("Block.preempt(");
            sb.Append(Condition);
            if (Priority != null)
            {
                sb.Append(", priorityMode=");
                sb.Append(Priority);
            }
            if (Removal != null)
            {
                sb.Append(", removalMode=");
                sb.Append(Removal);
            }
            if (Transfer != null)
            {
                sb.Append(", transfer(");
                sb.Append(Transfer);
                sb.Append(")");
                // Via is printed only inside the transfer branch, so a via name without a transfer
                // never appears in the text.
                if (Via != null)
                {
                    sb.Append(" via transact.");
                    sb.Append(Via);
                }
            }
            sb.Append(")");
            return sb.ToString();
        }
    }
}
