/*
 * Types and translates Queue.zeroEntryEnqueueCount inside a transact space and emits its script
 * and code forms. TranslateDirect rebuilds the node around the directly translated queue.
 * ResultKind and RequireKind give an integer shape for a queue-shaped operand and differ only on
 * other operands. ToScript binds the queue's script to the count expression. The
 * CreateCodeExpression overloads return the nested QueueZeroEntryEnqueueCountExpression, which
 * derives value, assignment and release code from the queue's code builder.
 */
using System.CodeDom;
using a;
using ExpressionSemantics;
using A;
using CodeExpressions;
using B;
using C;
using ExpressionTree;
using d;
using ExpressionCompilation;
using D;
using Expressions;
using TypedExpressions;

namespace App.Queueing
{
    /// <summary>
    /// It represents the Queue.zeroEntryEnqueueCount function within the transact space.
    /// </summary>
    public class QueueZeroEntryEnqueueCountInTransaction : ComputedExpression
    {
        private readonly Operand queue;

        /// <summary>
        /// Create the expression.
        /// </summary>
        public QueueZeroEntryEnqueueCountInTransaction(Operand queue)
        {
            this.queue = queue;
        }

        public override Operand Translate(EvalContext context)
        {
            // Requires a transact space and returns a plain integer 0 translated in the context.
            System.Diagnostics.Trace.Assert(context.CurrentSpace().IsTransactSpace(), "unit.Space.IsTransactSpace");
            return new IntConstantExpression(0).Translate(context);
        }

        public override Operand TranslateDirect(EvalContext context)
        {
            System.Diagnostics.Trace.Assert(context.CurrentSpace().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // The translated queue goes into a new node, and this node keeps its original operand.
            return new QueueZeroEntryEnqueueCountInTransaction(queue.TranslateDirect(context));
        }

        /// <summary>
        /// Lenient form: an operand without a queue shape gives TypeRef.Unknown.
        /// </summary>
        public override TypeRef ResultKind()
        {
            if (ActionShape.IsQueue(queue.ResultKind().GetShape()))
            {
                return new TypeRef(ActionShape.IntShape);
            }
            return TypeRef.Unknown;
        }

        /// <summary>
        /// Strict form: an operand without a queue shape throws a CompilationError on the queue.
        /// </summary>
        public override TypeRef RequireKind()
        {
            if (ActionShape.IsQueue(queue.RequireKind().GetShape()))
            {
                return new TypeRef(ActionShape.IntShape);
            }
            throw new CompilationError(queue, "Expected the queue entity");
        }

        public override string ToScript(string label0)
        {
            // The queue's script is inserted at {0}, and the doubled braces are emitted as single
            // literal braces.
            return string.Format(
                "simulation.Bind({0}, function(r) {{\n" +
                "  return simulation.Return (TranslationOptionModule.QueueZeroEntryEnqueueCountBlockExpression (r));\n" +
                "}})",
                queue.ToScript(label0));
        }

        public override ValueExpression CreateCodeExpression()
        {
            return new QueueZeroEntryEnqueueCountExpression(this);
        }

        public override ValueExpression CreateCodeExpression(CodeExpression[] indexExprs)
        {
            return new QueueZeroEntryEnqueueCountExpression(this, indexExprs);
        }

        public override string ToString()
        {
            return "Queue.zeroEntryEnqueueCount(" + queue + ")";
        }

        /// <summary>
        /// Qualified expression.
        /// </summary>
        protected class QueueZeroEntryEnqueueCountExpression : ArgumentExpression, ValueExpression
        {
            public QueueZeroEntryEnqueueCountExpression(QueueZeroEntryEnqueueCountInTransaction parent)
            {
                // The cast throws InvalidCastException when the queue's code expression is not a
                // CodeBuilder.
                this.Inner = (CodeBuilder)parent.queue.CreateCodeExpression();
            }

            public QueueZeroEntryEnqueueCountExpression(QueueZeroEntryEnqueueCountInTransaction parent, CodeExpression[] indexExprs)
            {
                this.Inner = (CodeBuilder)parent.queue.CreateCodeExpression(indexExprs);
            }

            /// <summary>
            /// Creates a new value expression through CreateValueExpression on every call and
            /// passes it to Moments.Assignment.
            /// </summary>
            public virtual CodeExpression CreateAssignment()
            {
                return Moments.Assignment(this.CreateValueExpression());
            }

            public virtual CodeExpression CreateValueExpression()
            {
                return QueueZeroEntryEnqueueCountCode.Create(this.Inner);
            }

            /// <summary>
            /// Also rebuilds the value expression on each call, this time for Moments.Release.
            /// </summary>
            public virtual CodeExpression CreateRelease()
            {
                return Moments.Release(this.CreateValueExpression());
            }
        }
    }
}
