/*
 * Routes Queue.content to a translator chosen by the kind of the current space. A transact space
 * gets QueueContentInTransaction, a nested transact sub-space gets an error value, and any other
 * space gets QueueContentBlock. Translate and TranslateDirect make the same choice and call the
 * same-named method of the chosen translator.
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
    /// It represents the Queue.content function.
    /// </summary>
    public class QueueContent : ExpressionTranslator
    {
        private readonly Operand queue;

        /// <summary>
        /// Create the expression.
        /// </summary>
        public QueueContent(Operand queue)
        {
            this.queue = queue;
        }

        public override Operand Translate(EvalContext context)
        {
            // The transact test runs first, so a space that reports both transact and nested
            // sub-space takes the in-transaction path.
            if (context.CurrentSpace().IsTransactSpace())
            {
                return new QueueContentInTransaction(queue).Translate(context);
            }
            if (context.CurrentSpace().IsNestedTransactSubSpace())
            {
                // The ComputationException is returned as the operand rather than thrown, so the
                // caller receives it as the translation result.
                return new ComputationException("The Queue.content function cannot be nested within block computation");
            }
            return new QueueContentBlock(queue).Translate(context);
        }

        public override Operand TranslateDirect(EvalContext context)
        {
            if (context.CurrentSpace().IsTransactSpace())
            {
                return new QueueContentInTransaction(queue).TranslateDirect(context);
            }
            if (context.CurrentSpace().IsNestedTransactSubSpace())
            {
                return new ComputationException("The Queue.content function cannot be nested within block computation");
            }
            return new QueueContentBlock(queue).TranslateDirect(context);
        }

        public override string ToString()
        {
            return "Queue.content(" + queue + ")";
        }
    }
}
