/*
 * Supplies ForwardingBlock with a RandomIntParamExpression over the stored minimum and maximum,
 * and renders the call as "randomIntParam(min, max)".
 */
using C;
using ExpressionTree;
using Blocks;
using RandomVariants;

namespace Functions
{
    /// <summary>
    /// Represents the randomIntParam function.
    /// </summary>
    public class RandomIntParamBlock : ForwardingBlock
    {
        private readonly Operand minimum;

        private readonly Operand maximum;

        /// <summary>
        /// Create the option.
        /// </summary>
        public RandomIntParamBlock(Operand minimum, Operand maximum)
        {
            this.minimum = minimum;
            this.maximum = maximum;
        }

        protected override ExpressionNode CreateRandomParamClause()
        {
            return new RandomIntParamExpression(minimum, maximum);
        }

        public override string ToString()
        {
            return "randomIntParam(" + minimum + ", " + maximum + ")";
        }
    }
}
