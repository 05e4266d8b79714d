/*
 * Supplies the random clause for GeneratorBlock as a RandomIntPairExpression over the stored
 * bounds, and renders the call as "randomInt(min, max)".
 */
using C;
using ExpressionTree;
using Blocks;
using RandomVariants;

namespace Functions
{
    /// <summary>
    /// Represents the randomInt function within the transact space.
    /// </summary>
    public class RandomIntBlock : GeneratorBlock
    {
        private readonly Operand minimum;

        private readonly Operand maximum;

        /// <summary>
        /// Create the option.
        /// </summary>
        public RandomIntBlock(Operand minimum, Operand maximum)
        {
            this.minimum = minimum;
            this.maximum = maximum;
        }

        protected override ExpressionNode CreateRandomClause()
        {
            return new RandomIntPairExpression(minimum, maximum);
        }

        public override string ToString()
        {
            return "randomInt(" + minimum + ", " + maximum + ")";
        }
    }
}
