/*
 * Supplies the random clause for GeneratorBlock as a RandomPairExpression over the stored minimum
 * and maximum, and renders the call as "random(min, max)".
 */
using C;
using ExpressionTree;
using Blocks;
using Translation.Expressions;

namespace Functions
{
    /// <summary>
    /// Represents the random function within the transact space.
    /// </summary>
    public class RandomBlock : GeneratorBlock
    {
        private readonly Operand minimum;

        private readonly Operand maximum;

        /// <summary>
        /// Create the option.
        /// </summary>
        public RandomBlock(Operand minimum, Operand maximum)
        {
            this.minimum = minimum;
            this.maximum = maximum;
        }

        protected override ExpressionNode CreateRandomClause()
        {
            return new RandomPairExpression(minimum, maximum);
        }

        public override string ToString()
        {
            return "random(" + minimum + ", " + maximum + ")";
        }
    }
}
