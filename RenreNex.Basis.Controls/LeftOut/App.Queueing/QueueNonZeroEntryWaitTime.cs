/*
 * Routes Queue.nonZeroEntryWaitTime to a translator chosen by the current space. A transact space
 * uses QueueNonZeroEntryWaitTimeInTransaction, a nested transact sub-space produces an error
 * value, and every other space uses QueueNonZeroEntryWaitTimeBlock. Translate and TranslateDirect
 * share this choice and call the same-named method of the selected translator.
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
    /// It represents the Queue.nonZeroEntryWaitTime function.
    /// </summary>
    public class QueueNonZeroEntryWaitTime : ExpressionTranslator
    {
        private readonly Operand queue;

        /// <summary>
        /// Create the expression.
        /// </summary>
        public QueueNonZeroEntryWaitTime(Operand queue)
        {
            this.queue = queue;
        }

        public override Operand Translate(EvalContext context)
        {
            // Tested ahead of the nested sub-space check, so a transact space always takes the
            // in-transaction route.
            if (context.CurrentSpace().IsTransactSpace())
            {
                return new QueueNonZeroEntryWaitTimeInTransaction(queue).Translate(context);
            }
            if (context.CurrentSpace().IsNestedTransactSubSpace())
            {
                // The error comes back as the result operand; nothing is thrown.
                return new ComputationException("The Queue.nonZeroEntryWaitTime function cannot be nested within block computation");
            }
            return new QueueNonZeroEntryWaitTimeBlock(queue).Translate(context);
        }

        public override Operand TranslateDirect(EvalContext context)
        {
            if (context.CurrentSpace().IsTransactSpace())
            {
                return new QueueNonZeroEntryWaitTimeInTransaction(queue).TranslateDirect(context);
            }
            if (context.CurrentSpace().IsNestedTransactSubSpace())
            {
                return new ComputationException("The Queue.nonZeroEntryWaitTime function cannot be nested within block computation");
            }
            return new QueueNonZeroEntryWaitTimeBlock(queue).TranslateDirect(context);
        }

        public override string ToString()
        {
            return "Queue.nonZeroEntryWaitTime(" + queue + ")";
        }
    }
}
