/*
 * Types and translates Queue.contentStats inside a transact space and emits its script and code
 * forms. TranslateDirect rebuilds the node around the directly translated queue. Both kind methods
 * report the stats shape for a queue-shaped operand. ToScript binds the queue's script to a stats
 * expression. The CreateCodeExpression overloads pass the queue's code builder to the nested
 * QueueContentStatsExpression, whose stats code comes from QueueContentStatsCode.
 */
using System.CodeDom;
using a;
using ExpressionSemantics;
using A;
using CodeExpressions;
using C;
using ExpressionTree;
using d;
using ExpressionCompilation;
using D;
using F;
using Blocks;
using Expressions;
using TypedExpressions;
using App.Evaluation;

namespace App.Queueing
{
    /// <summary>
    /// It represents the Queue.contentStats function within the transact space.
    /// </summary>
    public class QueueContentStatsInTransaction : ComputedExpression
    {
        private readonly Operand queue;

        /// <summary>
        /// Create the expression.
        /// </summary>
        public QueueContentStatsInTransaction(Operand queue)
        {
            this.queue = queue;
        }

        public override Operand Translate(EvalContext context)
        {
            // Requires a transact space and returns the same fixed empty-stats result as the block
            // form.
            System.Diagnostics.Trace.Assert(context.CurrentSpace().IsTransactSpace(), "unit.Space.IsTransactSpace");
            return new IntTimingStatsAddBlock(new EmptyTimingStats(), new IntConstantExpression(0)).Translate(context);
        }

        public override Operand TranslateDirect(EvalContext context)
        {
            System.Diagnostics.Trace.Assert(context.CurrentSpace().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // Wraps the directly translated queue in a fresh node and leaves this instance
            // unchanged.
            return new QueueContentStatsInTransaction(queue.TranslateDirect(context));
        }

        /// <summary>
        /// A queue-shaped operand gives the stats shape; any other operand gives TypeRef.Unknown
        /// rather than an error.
        /// </summary>
        public override TypeRef ResultKind()
        {
            if (ActionShape.IsQueue(queue.ResultKind().GetShape()))
            {
                return new TypeRef(ActionShape.StatsShape);
            }
            return TypeRef.Unknown;
        }

        /// <summary>
        /// Same test as ResultKind, but an operand without a queue shape throws a CompilationError
        /// naming the queue.
        /// </summary>
        public override TypeRef RequireKind()
        {
            if (ActionShape.IsQueue(queue.RequireKind().GetShape()))
            {
                return new TypeRef(ActionShape.StatsShape);
            }
            throw new CompilationError(queue, "Expected the queue entity");
        }

        public override string ToScript(string label0)
        {
            // string.Format turns the doubled braces into literal ones and puts the queue's script
            // at {0}, so the queue's result is bound to r.
            return string.Format(
                "simulation.Bind({0}, function(r) {{\n" +
                "  return simulation.Return (TranslationOptionModule.QueueContentStatsBlockExpression (r));\n" +
                "}})",
                queue.ToScript(label0));
        }

        public override ValueExpression CreateCodeExpression()
        {
            return new QueueContentStatsExpression(this);
        }

        public override ValueExpression CreateCodeExpression(CodeExpression[] indexExprs)
        {
            return new QueueContentStatsExpression(this, indexExprs);
        }

        public override string ToString()
        {
            return "Queue.contentStats(" + queue + ")";
        }

        /// <summary>
        /// Qualified expression.
        /// </summary>
        protected class QueueContentStatsExpression : CodeBuilderStatsBase, ValueExpression
        {
            public QueueContentStatsExpression(QueueContentStatsInTransaction parent)
            {
                // Casting the queue's code expression to CodeBuilder throws InvalidCastException
                // if it is some other ValueExpression.
                this.Inner = (CodeBuilder)parent.queue.CreateCodeExpression();
            }

            public QueueContentStatsExpression(QueueContentStatsInTransaction parent, CodeExpression[] indexExprs)
            {
                this.Inner = (CodeBuilder)parent.queue.CreateCodeExpression(indexExprs);
            }

            /// <summary>
            /// Supplies the stats code built from Inner; the remaining ValueExpression members come
            /// from CodeBuilderStatsBase.
            /// </summary>
            public virtual CodeExpression CreateStatsExpression()
            {
                return QueueContentStatsCode.Create(this.Inner);
            }
        }
    }
}
