/*
 * Handles randomInt with an optional seed by the current space. In a transact space Reduce and
 * ReduceBlock delegate to RandomIntBlock's Translate and TranslateDirect. In a nested transact
 * sub-space both hand back an error value. Otherwise they fall through to SeededBlock, which asks
 * CreateSeededClause for the expression.
 */
using a;
using ExpressionSemantics;
using C;
using ExpressionTree;
using F;
using ExpressionErrors;
using Blocks;
using RandomVariants;

namespace Functions
{
    /// <summary>
    /// Represents the randomInt function.
    /// </summary>
    public class RandomIntFunction : SeededBlock
    {
        private readonly Operand minimum;

        private readonly Operand maximum;

        /// <summary>
        /// Create the expression.
        /// </summary>
        public RandomIntFunction(Operand minimum, Operand maximum)
        {
            this.minimum = minimum;
            this.maximum = maximum;
        }

        /// <summary>
        /// Create the expression with the specified seed.
        /// </summary>
        public RandomIntFunction(Operand minimum, Operand maximum, Operand seed)
            : base(seed)
        {
            this.minimum = minimum;
            this.maximum = maximum;
        }

        public override Operand Reduce(EvalContext context)
        {
            // Checked before the nested sub-space case, so any transact space is served by
            // RandomIntBlock.
            if (context.CurrentSpace().IsTransactSpace)
            {
                return new RandomIntBlock(minimum, maximum).Translate(context);
            }
            if (context.CurrentSpace().IsNestedTransactSubSpace())
            {
                // Returned as the operand rather than thrown, so callers receive the error as a
                // result.
                return new ComputationException("The randomInt function can be used only on the top level of block computations");
            }
            return base.Reduce(context);
        }

        public override Operand ReduceBlock(EvalContext context)
        {
            if (context.CurrentSpace().IsTransactSpace)
            {
                return new RandomIntBlock(minimum, maximum).TranslateDirect(context);
            }
            if (context.CurrentSpace().IsNestedTransactSubSpace())
            {
                return new ComputationException("The randomInt function can be used only on the top level of block computations");
            }
            return base.ReduceBlock(context);
        }

        /// <summary>
        /// A null seed selects the two-operand RandomIntOptionalExpression; any other seed is
        /// passed through as a third operand.
        /// </summary>
        protected override ExpressionNode CreateSeededClause()
        {
            if (seed == null)
            {
                return new RandomIntOptionalExpression(minimum, maximum);
            }
            return new RandomIntOptionalExpression(minimum, maximum, seed);
        }

        public override string ToString()
        {
            // Prints the seed only when present, e.g. "randomInt(1, 6)" versus "randomInt(1, 6,
            // 7)".
            if (seed == null)
            {
                return "randomInt(" + minimum + ", " + maximum + ")";
            }
            return "randomInt(" + minimum + ", " + maximum + ", " + seed + ")";
        }
    }
}
