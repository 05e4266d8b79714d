/*
 * Turns Block.queue with two operands into expression-tree form. Translate falls back to
 * translating an identity block. TranslateDirect opens a BlockSpace under a fresh label, registers
 * it with the environment, assigns a BlockComputations.QueueBlock over both operands and returns
 * the wrapped context.
 */
using a;
using ExpressionSemantics;
using C;
using ExpressionTree;
using Blocks;
using Expressions;
using App.Expressions;

namespace App.Queueing
{
    /// <summary>
    /// It represents the Block.queue function.
    /// </summary>
    public class QueueBlock : ExpressionTranslator
    {
        /// <summary>
        /// Starts at 1 and is shared by all instances, so the first TranslateDirect call yields
        /// "(queue-block-1)" and the next "(queue-block-2)".
        /// </summary>
        private static long nextIndex = 1;

        private readonly Operand first;

        private readonly Operand second;

        /// <summary>
        /// Create the expression.
        /// </summary>
        public QueueBlock(Operand first, Operand second)
        {
            this.first = first;
            this.second = second;
        }

        public override Operand Translate(EvalContext context)
        {
            return new IdentityBlock().Translate(context);
        }

        public override Operand TranslateDirect(EvalContext context)
        {
            string label0 = "(queue-block-" + (nextIndex++) + ")";
            EvalContext lu = new BlockSpace(context.CurrentSpace(), label0).GenerateExpression().WithNewValueSpace("(value)");
            context.Environment().Assign(lu);
            // The computation is assigned straight after registration, with no Void kind set on
            // the context first.
            lu.Assign(new BlockComputations.QueueBlock(first, second));
            return new ExpressionWrapper(lu);
        }

        public override string ToString()
        {
            return "Block.queue(" + first + ", " + second + ")";
        }
    }
}
