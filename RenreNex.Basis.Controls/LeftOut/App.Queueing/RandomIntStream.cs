/*
 * Turns Stream.randomInt with a minimum and a maximum operand into expression-tree form. Translate
 * reduces an empty stream in the context. TranslateDirect makes a derived space under a fresh
 * label, registers it with the environment, marks it Void, assigns a RandomIntStreamExpression
 * over both bounds and returns the wrapped context.
 */
using a;
using ExpressionSemantics;
using C;
using ExpressionTree;
using F;
using BlockComputations;
using Expressions;
using BlockExpressions;
using App.Expressions;

namespace App.Queueing
{
    /// <summary>
    /// Represents the Stream.randomInt function.
    /// </summary>
    public class RandomIntStream : ExpressionTranslator
    {
        /// <summary>
        /// Starts at 1 and is shared by all instances, so labels run "(random-int-stream-1)",
        /// "(random-int-stream-2)" and so on.
        /// </summary>
        private static long nextIndex = 1;

        private readonly Operand minimum;

        private readonly Operand maximum;

        /// <summary>
        /// Create the expression.
        /// </summary>
        public RandomIntStream(Operand minimum, Operand maximum)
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
            string label0 = "(random-int-stream-" + (nextIndex++) + ")";
            EvalContext lu = new DerivedSpace(context.CurrentSpace(), label0).GenerateExpression().WithNewValueSpace("(value)");
            // Registration with the environment comes before the Void kind and the stream
            // expression are assigned.
            context.Environment().Assign(lu);
            lu.Assign(ScalarKind.Void);
            lu.Assign(new RandomIntStreamExpression(minimum, maximum));
            return new ExpressionWrapper(lu);
        }

        public override string ToString()
        {
            return "Stream.randomInt(" + minimum + ", " + maximum + ")";
        }
    }
}
