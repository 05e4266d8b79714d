/*
 * Translates the Facility.totalWaitTime and Facility.utilisationCount calls into operands.
 * TotalWaitTimeFunction picks a path by the kind of space in the context: a transact space goes to
 * TransactTotalWaitTimeCounter, a nested transact sub-space yields a ComputationException, and any
 * other space goes to TotalWaitTimeCounter. Both counter classes return a zero constant from
 * Translate. Their TranslateDirect builds a uniquely named derived space, registers its "(value)"
 * child context with the context's owner and wraps that context, so the facility expression is
 * computed there.
 */
using a;
using ExpressionSemantics;
using C;
using ExpressionTree;
using F;
using ExpressionErrors;
using Expressions;
using TypedExpressions;
using App.Expressions;
using App.Translation;
using BlockExpressions;
using BlockComputations;
using StreamAndUnlinkExpressions;

namespace Blocks
{
    public class TotalWaitTimeCounter : ExpressionTranslator
    {
        /// <summary>
        /// Shared by all instances of this class; each TranslateDirect call takes the current value
        /// and then increments it, so successive derived spaces are named
        /// (facility-total-wait-time-0), then (facility-total-wait-time-1), and so on.
        /// </summary>
        private static long nextId;

        protected Operand computation;

        public TotalWaitTimeCounter(Operand computation)
        {
            this.computation = computation;
        }

        public override Operand Translate(EvalContext context)
        {
            // Callers are expected to reach this only from a non-transact space or a nested
            // transact sub-space.
            System.Diagnostics.Trace.Assert(!context.GetSpace().IsTransactSpace() || context.GetSpace().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            // The non-direct translation yields a constant 0.0 instead of building a derived
            // value.
            return new DoubleConstant(0.0).Evaluate(context);
        }

        public override Operand TranslateDirect(EvalContext context)
        {
            System.Diagnostics.Trace.Assert(!context.GetSpace().IsTransactSpace() || context.GetSpace().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");

            Space dt = context.GetSpace();

            EvalContext m1 = new DerivedSpace(
                dt,
                "(facility-total-wait-time-" + nextId++ + ")").CreateContext().Child("(value)");
            // The owner gets the derived context before its kind and expression are set; the
            // returned wrapper refers to this same context object.
            context.GetOwner().AddDerived(m1);
            m1.SetKind(ScalarKind.Double);
            m1.SetExpression(new FacilityTotalWaitTime(computation));
            return new ExpressionWrapper(m1);
        }

        public override string ToString()
        {
            return "Facility.totalWaitTime(" + computation + ")";
        }
    }

    public class TotalWaitTimeFunction : ExpressionTranslator
    {
        protected Operand computation;

        public TotalWaitTimeFunction(Operand computation)
        {
            this.computation = computation;
        }

        public override Operand Translate(EvalContext context)
        {
            if (context.GetSpace().IsTransactSpace())
            {
                // In a transact space, Translate calls Evaluate on the transact counter, while
                // TranslateDirect calls EvaluateTracked.
                return new TransactTotalWaitTimeCounter(this.computation).Evaluate(
                    context);
            }
            else if (context.GetSpace().IsNestedTransactSubSpace())
            {
                // The exception is returned as the operand rather than thrown, so the caller
                // receives it as the translation result.
                return new ComputationException(
                    "The Facility.totalWaitTime function cannot be nested within block computation");
            }
            else
            {
                // Only spaces that are neither transact spaces nor nested transact sub-spaces
                // reach this counter.
                return new TotalWaitTimeCounter(this.computation).Translate(context);
            }
        }

        public override Operand TranslateDirect(EvalContext context)
        {
            if (context.GetSpace().IsTransactSpace())
            {
                return new TransactTotalWaitTimeCounter(this.computation).EvaluateTracked(
                    context);
            }
            else if (context.GetSpace().IsNestedTransactSubSpace())
            {
                return new ComputationException(
                    "The Facility.totalWaitTime function cannot be nested within block computation");
            }
            else
            {
                return new TotalWaitTimeCounter(this.computation).TranslateDirect(context);
            }
        }

        public override string ToString()
        {
            return "Facility.totalWaitTime(" + this.computation + ")";
        }
    }

    public class UtilisationCounter : ExpressionTranslator
    {
        /// <summary>
        /// This counter is separate from TotalWaitTimeCounter's, so the two classes number their
        /// derived spaces from zero independently.
        /// </summary>
        private static long nextId;

        protected Operand computation;

        public UtilisationCounter(Operand computation)
        {
            this.computation = computation;
        }

        public override Operand Translate(EvalContext context)
        {
            System.Diagnostics.Trace.Assert(!context.GetSpace().IsTransactSpace() || context.GetSpace().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            // This returns an integer zero, while TranslateDirect declares its derived value as
            // Double.
            return new IntConstantExpression(0).Translate(context);
        }

        public override Operand TranslateDirect(EvalContext context)
        {
            System.Diagnostics.Trace.Assert(!context.GetSpace().IsTransactSpace() || context.GetSpace().IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");

            Space dt = context.GetSpace();

            EvalContext m1 = new DerivedSpace(
                dt,
                "(facility-utilisation-count-" + nextId++ + ")").CreateContext().Child("(value)");
            context.GetOwner().AddDerived(m1);
            m1.SetKind(ScalarKind.Double);
            m1.SetExpression(new FacilityUtilisationCount(computation));
            return new ExpressionWrapper(m1);
        }

        public override string ToString()
        {
            return "Facility.utilisationCount(" + computation + ")";
        }
    }
}
