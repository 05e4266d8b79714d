/*
 * Turns Stream.random with a minimum and a maximum operand into expression-tree form. Translate
 * reduces an empty stream in the given context. TranslateDirect builds a derived space under a
 * fresh label, registers it with the environment, fills it with a RandomStreamExpression and
 * returns that context wrapped.
 */
using a;
using ExpressionSemantics;
using C;
using ExpressionTree;
using F;
using BlockComputations;
using Expressions;
using BlockExpressions;

namespace App.Expressions
{
    /// <summary>
    /// Represents the Stream.random function.
    /// </summary>
    public class RandomStream : ExpressionTranslator
    {
        /// <summary>
        /// Shared by every instance and starting at 1, so successive TranslateDirect calls produce
        /// "(random-stream-1)", "(random-stream-2)" and so on.
        /// </summary>
        private static long nextIndex = 1;

        private readonly Operand minimum;

        private readonly Operand maximum;

        /// <summary>
        /// Create the expression.
        /// </summary>
        public RandomStream(Operand minimum, Operand maximum)
        {
            this.minimum = minimum;
            this.maximum = maximum;
        }

        public override Operand Translate(EvalContext context)
        {
            return new EmptyStream().Reduce(context);
        }

        public override Operand TranslateDirect(EvalContext context)
        {
            string label0 = "(random-stream-" + (nextIndex++) + ")";
            EvalContext lu = new DerivedSpace(context.CurrentSpace(), label0).GenerateExpression().WithNewValueSpace("(value)");
            // The new context is registered with the environment first, then given the Void kind,
            // and only then the stream expression.
            context.Environment().Assign(lu);
            lu.Assign(ScalarKind.Void);
            lu.Assign(new RandomStreamExpression(minimum, maximum));
            return new ExpressionWrapper(lu);
        }

        public override string ToString()
        {
            return "Stream.random(" + minimum + ", " + maximum + ")";
        }
    }
}
