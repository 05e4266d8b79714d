/*
 * Translates Queue.contentStats when the current space is not a top-level transact space.
 * Translate gives a fixed result, an empty timing-stats value added to the integer constant 0, and
 * creates no space. TranslateDirect derives a space from the current one under a counter label,
 * registers it, marks it Void, assigns the BlockComputations.QueueContentStatsBlock computation
 * for the queue and returns the wrapped context.
 */
using a;
using ExpressionSemantics;
using C;
using ExpressionTree;
using F;
using Blocks;
using Expressions;
using TypedExpressions;
using BlockExpressions;
using App.Expressions;
using App.Evaluation;

namespace App.Queueing
{
    /// <summary>
    /// It represents the Queue.contentStats function within the block computation.
    /// </summary>
    public class QueueContentStatsBlock : ExpressionTranslator
    {
        /// <summary>
        /// Left at its default of 0, so the first label is "(queue-content-stats-0)"; every
        /// instance advances the same counter.
        /// </summary>
        private static long nextIndex;

        private readonly Operand queue;

        /// <summary>
        /// Create the expression.
        /// </summary>
        public QueueContentStatsBlock(Operand queue)
        {
            this.queue = queue;
        }

        public override Operand Translate(EvalContext context)
        {
            // The assertion fails only for a transact space that is not a nested sub-space, which
            // QueueContentStats sends to the in-transaction form instead.
            System.Diagnostics.Trace.Assert(!context.CurrentSpace().IsTransactSpace() || context.CurrentSpace().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            return new IntTimingStatsAddBlock(new EmptyTimingStats(), new IntConstantExpression(0)).Translate(context);
        }

        public override Operand TranslateDirect(EvalContext context)
        {
            System.Diagnostics.Trace.Assert(!context.CurrentSpace().IsTransactSpace() || context.CurrentSpace().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            string label0 = "(queue-content-stats-" + (nextIndex++) + ")";
            EvalContext lu = new DerivedSpace(context.CurrentSpace(), label0).GenerateExpression().WithNewValueSpace("(value)");
            context.Environment().Assign(lu);
            lu.Assign(ScalarKind.Void);
            lu.Assign(new BlockComputations.QueueContentStatsBlock(queue));
            return new ExpressionWrapper(lu);
        }

        public override string ToString()
        {
            return "Queue.contentStats(" + queue + ")";
        }
    }
}
