/*
 * Stores a node pairing a block expression with a transfer target, both set once by the
 * constructor, and prints them as a Block.unlink call.
 */
using Core;

#nullable disable

namespace Blocks
{
    public class UnlinkExpression : Core.Node {
        private Core.Node block;
        private Core.Node transferTarget;
        public Core.Node Block()
        {
            return this.block;
        }
        public Core.Node TransferTarget()
        {
            return this.transferTarget;
        }
        public UnlinkExpression(Core.SourceSpan span, Core.Node block, Core.Node transferTarget) : base(span)
        {
            this.block = block;
            this.transferTarget = transferTarget;
        }
        public override string ToString()
        {
            // Calls ToString on both children directly, so both must be non-null here.
            return "Block.unlink(" + this.block.ToString() + ", transfer(" + this.transferTarget.ToString() + "))";
        }
    }
}
