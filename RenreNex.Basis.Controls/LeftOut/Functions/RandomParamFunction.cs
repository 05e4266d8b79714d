/*
 * Supplies ForwardingBlock with a RandomParamExpression over the stored minimum and maximum, and
 * renders the call as "randomParam(min, max)".
 */
using C;
using ExpressionTree;
using Blocks;
using RandomVariants;

namespace Functions
{
    /// <summary>
    /// Represents the randomParam function.
    /// </summary>
    public class RandomParamFunction : ForwardingBlock
    {
        private readonly Operand minimum;

        private readonly Operand maximum;

        /// <summary>
        /// Create the expression.
        /// </summary>
        public RandomParamFunction(Operand minimum, Operand maximum)
        {
            this.minimum = minimum;
            this.maximum = maximum;
        }

        protected override ExpressionNode CreateRandomParamClause()
        {
            return new RandomParamExpression(minimum, maximum);
        }

        public override string ToString()
        {
            return "randomParam(" + minimum + ", " + maximum + ")";
        }
    }
}
