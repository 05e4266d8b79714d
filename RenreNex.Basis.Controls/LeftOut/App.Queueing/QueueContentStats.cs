/*
 * Routes Queue.contentStats by the current space. A transact space is handled by
 * QueueContentStatsInTransaction, a nested transact sub-space yields an error value, and every
 * other space goes to QueueContentStatsBlock. Translate and TranslateDirect apply this same choice
 * and call the matching method of the chosen translator.
 */
using a;
using ExpressionSemantics;
using C;
using ExpressionTree;
using F;
using ExpressionErrors;
using Expressions;

namespace App.Queueing
{
    /// <summary>
    /// It represents the Queue.contentStats function.
    /// </summary>
    public class QueueContentStats : ExpressionTranslator
    {
        private readonly Operand queue;

        /// <summary>
        /// Create the expression.
        /// </summary>
        public QueueContentStats(Operand queue)
        {
            this.queue = queue;
        }

        public override Operand Translate(EvalContext context)
        {
            // Checked before the nested sub-space test, so the in-transaction form wins whenever
            // the space reports itself as transact.
            if (context.CurrentSpace().IsTransactSpace())
            {
                return new QueueContentStatsInTransaction(queue).Translate(context);
            }
            if (context.CurrentSpace().IsNestedTransactSubSpace())
            {
                // Returned, not thrown, so the error travels back to the caller as the translated
                // operand.
                return new ComputationException("The Queue.contentStats function cannot be nested within block computation");
            }
            return new QueueContentStatsBlock(queue).Translate(context);
        }

        public override Operand TranslateDirect(EvalContext context)
        {
            if (context.CurrentSpace().IsTransactSpace())
            {
                return new QueueContentStatsInTransaction(queue).TranslateDirect(context);
            }
            if (context.CurrentSpace().IsNestedTransactSubSpace())
            {
                return new ComputationException("The Queue.contentStats function cannot be nested within block computation");
            }
            return new QueueContentStatsBlock(queue).TranslateDirect(context);
        }

        public override string ToString()
        {
            return "Queue.contentStats(" + queue + ")";
        }
    }
}
