/*
 * Types and translates Queue.content inside a transact space and emits its script and code forms.
 * TranslateDirect rebuilds the node around the directly translated queue. ResultKind and
 * RequireKind give an integer shape when the queue operand has a queue shape. ToScript nests the
 * queue's script in a bind. The CreateCodeExpression overloads hand off to the nested
 * QueueContentExpression, which wraps the queue's own code builder and derives value, assignment
 * and release code from it.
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
    /// It represents the Queue.content function within the transact space.
    /// </summary>
    public class QueueContentInTransaction : ComputedExpression
    {
        private readonly Operand queue;

        /// <summary>
        /// Create the expression.
        /// </summary>
        public QueueContentInTransaction(Operand queue)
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
            // Produces a new node holding the translated queue instead of changing this one, whose
            // queue field is readonly.
            return new QueueContentInTransaction(queue.TranslateDirect(context));
        }

        /// <summary>
        /// Lenient typing: an operand without a queue shape gives TypeRef.Unknown instead of an
        /// error.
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
        /// Strict counterpart of ResultKind: an operand without a queue shape throws a
        /// CompilationError pointing at the queue.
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
            // Doubled braces come out as literal braces from string.Format, and {0} takes the
            // queue's script, whose result is bound to r and passed on.
            return string.Format(
                "simulation.Bind({0}, function(r) {{\n" +
                "  return simulation.Return (TranslationOptionModule.QueueContentBlockExpression (r));\n" +
                "}})",
                queue.ToScript(label0));
        }

        public override ValueExpression CreateCodeExpression()
        {
            return new QueueContentExpression(this);
        }

        public override ValueExpression CreateCodeExpression(CodeExpression[] indexExprs)
        {
            return new QueueContentExpression(this, indexExprs);
        }

        public override string ToString()
        {
            return "Queue.content(" + queue + ")";
        }

        /// <summary>
        /// Qualified expression.
        /// </summary>
        protected class QueueContentExpression : ArgumentExpression, ValueExpression
        {
            public QueueContentExpression(QueueContentInTransaction parent)
            {
                // The cast throws InvalidCastException if the queue's code expression is not a
                // CodeBuilder.
                this.Inner = (CodeBuilder)parent.queue.CreateCodeExpression();
            }

            public QueueContentExpression(QueueContentInTransaction parent, CodeExpression[] indexExprs)
            {
                this.Inner = (CodeBuilder)parent.queue.CreateCodeExpression(indexExprs);
            }

            /// <summary>
            /// CreateAssignment and CreateRelease both rebuild the value through
            /// CreateValueExpression on every call, so a change there reaches all three.
            /// </summary>
            public virtual CodeExpression CreateAssignment()
            {
                return Moments.Assignment(this.CreateValueExpression());
            }

            public virtual CodeExpression CreateValueExpression()
            {
                return QueueContentCode.Create(this.Inner);
            }

            public virtual CodeExpression CreateRelease()
            {
                return Moments.Release(this.CreateValueExpression());
            }
        }
    }
}
