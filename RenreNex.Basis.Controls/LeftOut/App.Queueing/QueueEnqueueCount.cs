/*
 * Routes Queue.enqueueCount by the kind of the current space. In a transact space
 * QueueEnqueueCountInTransaction does the work, in a nested transact sub-space an error value
 * comes back, and anywhere else QueueEnqueueCountBlock is used. Translate and TranslateDirect
 * follow the same three branches and forward to the method of the same name.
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
    /// It represents the Queue.enqueueCount function.
    /// </summary>
    public class QueueEnqueueCount : ExpressionTranslator
    {
        private readonly Operand queue;

        /// <summary>
        /// Create the expression.
        /// </summary>
        public QueueEnqueueCount(Operand queue)
        {
            this.queue = queue;
        }

        public override Operand Translate(EvalContext context)
        {
            // The transact branch is tested first, so a space that is both transact and a nested
            // sub-space never reaches the error branch.
            if (context.CurrentSpace().IsTransactSpace())
            {
                return new QueueEnqueueCountInTransaction(queue).Translate(context);
            }
            if (context.CurrentSpace().IsNestedTransactSubSpace())
            {
                // The error is handed back as the result operand rather than thrown.
                return new ComputationException("The Queue.enqueueCount function cannot be nested within block computation");
            }
            return new QueueEnqueueCountBlock(queue).Translate(context);
        }

        public override Operand TranslateDirect(EvalContext context)
        {
            if (context.CurrentSpace().IsTransactSpace())
            {
                return new QueueEnqueueCountInTransaction(queue).TranslateDirect(context);
            }
            if (context.CurrentSpace().IsNestedTransactSubSpace())
            {
                return new ComputationException("The Queue.enqueueCount function cannot be nested within block computation");
            }
            return new QueueEnqueueCountBlock(queue).TranslateDirect(context);
        }

        public override string ToString()
        {
            return "Queue.enqueueCount(" + queue + ")";
        }
    }
}
