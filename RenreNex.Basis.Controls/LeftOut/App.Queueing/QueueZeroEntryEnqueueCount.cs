/*
 * Routes Queue.zeroEntryEnqueueCount by the current space. A transact space is handed to
 * QueueZeroEntryEnqueueCountInTransaction, a nested transact sub-space gets an error value, and
 * any other space is handed to QueueZeroEntryEnqueueCountBlock. Translate and TranslateDirect
 * repeat this choice and call the matching method on the chosen translator.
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
    /// It represents the Queue.zeroEntryEnqueueCount function.
    /// </summary>
    public class QueueZeroEntryEnqueueCount : ExpressionTranslator
    {
        private readonly Operand queue;

        /// <summary>
        /// Create the expression.
        /// </summary>
        public QueueZeroEntryEnqueueCount(Operand queue)
        {
            this.queue = queue;
        }

        public override Operand Translate(EvalContext context)
        {
            // Checked before the nested sub-space case, so a transact space goes to the
            // in-transaction form even if it is also nested.
            if (context.CurrentSpace().IsTransactSpace())
            {
                return new QueueZeroEntryEnqueueCountInTransaction(queue).Translate(context);
            }
            if (context.CurrentSpace().IsNestedTransactSubSpace())
            {
                // The ComputationException is the returned operand, not a thrown exception, so
                // callers must treat it as a result.
                return new ComputationException("The Queue.zeroEntryEnqueueCount function cannot be nested within block computation");
            }
            return new QueueZeroEntryEnqueueCountBlock(queue).Translate(context);
        }

        public override Operand TranslateDirect(EvalContext context)
        {
            if (context.CurrentSpace().IsTransactSpace())
            {
                return new QueueZeroEntryEnqueueCountInTransaction(queue).TranslateDirect(context);
            }
            if (context.CurrentSpace().IsNestedTransactSubSpace())
            {
                return new ComputationException("The Queue.zeroEntryEnqueueCount function cannot be nested within block computation");
            }
            return new QueueZeroEntryEnqueueCountBlock(queue).TranslateDirect(context);
        }

        public override string ToString()
        {
            return "Queue.zeroEntryEnqueueCount(" + queue + ")";
        }
    }
}
