/*
 * Translates Queue.zeroEntryEnqueueCount when the current space is not a top-level transact space.
 * Translate returns a translated integer 0 with no new space. TranslateDirect derives a space from
 * the current one under a counter label, registers it with the environment, gives it the Void
 * kind, assigns the BlockComputations.QueueZeroEntryEnqueueCountBlock computation for the queue
 * and returns the wrapped context.
 */
using a;
using ExpressionSemantics;
using C;
using ExpressionTree;
using Expressions;
using TypedExpressions;
using BlockExpressions;
using App.Expressions;

namespace App.Queueing
{
    /// <summary>
    /// It represents the Queue.zeroEntryEnqueueCount function within the block computation.
    /// </summary>
    public class QueueZeroEntryEnqueueCountBlock : ExpressionTranslator
    {
        /// <summary>
        /// Defaults to 0, so the first label is "(queue-zero-entry-enqueue-count-0)"; every
        /// instance shares and advances it.
        /// </summary>
        private static long nextIndex;

        private readonly Operand queue;

        /// <summary>
        /// Create the expression.
        /// </summary>
        public QueueZeroEntryEnqueueCountBlock(Operand queue)
        {
            this.queue = queue;
        }

        public override Operand Translate(EvalContext context)
        {
            // Fails only when the space is transact and not a nested sub-space, the case the
            // dispatcher sends to the in-transaction form.
            System.Diagnostics.Trace.Assert(!context.CurrentSpace().IsTransactSpace() || context.CurrentSpace().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            return new IntConstantExpression(0).Translate(context);
        }

        public override Operand TranslateDirect(EvalContext context)
        {
            System.Diagnostics.Trace.Assert(!context.CurrentSpace().IsTransactSpace() || context.CurrentSpace().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            string label0 = "(queue-zero-entry-enqueue-count-" + (nextIndex++) + ")";
            EvalContext lu = new DerivedSpace(context.CurrentSpace(), label0).GenerateExpression().WithNewValueSpace("(value)");
            context.Environment().Assign(lu);
            lu.Assign(ScalarKind.Void);
            lu.Assign(new BlockComputations.QueueZeroEntryEnqueueCountBlock(queue));
            return new ExpressionWrapper(lu);
        }

        public override string ToString()
        {
            return "Queue.zeroEntryEnqueueCount(" + queue + ")";
        }
    }
}
