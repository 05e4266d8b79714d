/*
 * Handles the random function with an optional seed by the kind of the current space. In a
 * transact space Reduce and ReduceBlock delegate to RandomBlock's Translate and TranslateDirect.
 * In a nested transact sub-space both return an error value. Elsewhere both defer to SeededBlock,
 * which obtains its expression through CreateSeededClause.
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
    /// Represents the random function.
    /// </summary>
    public class RandomFunction : SeededBlock
    {
        private readonly Operand minimum;

        private readonly Operand maximum;

        /// <summary>
        /// Create the expression.
        /// </summary>
        public RandomFunction(Operand minimum, Operand maximum)
        {
            this.minimum = minimum;
            this.maximum = maximum;
        }

        /// <summary>
        /// Create the expression with the specified seed.
        /// </summary>
        public RandomFunction(Operand minimum, Operand maximum, Operand seed)
            : base(seed)
        {
            this.minimum = minimum;
            this.maximum = maximum;
        }

        public override Operand Reduce(EvalContext context)
        {
            // The transact test precedes the nested test, so a transact space always goes to
            // RandomBlock.
            if (context.CurrentSpace().IsTransactSpace)
            {
                return new RandomBlock(minimum, maximum).Translate(context);
            }
            if (context.CurrentSpace().IsNestedTransactSubSpace())
            {
                // The error is returned as the operand, not thrown.
                return new ComputationException("The random function can be used only on the top level of block computations");
            }
            return base.Reduce(context);
        }

        public override Operand ReduceBlock(EvalContext context)
        {
            if (context.CurrentSpace().IsTransactSpace)
            {
                return new RandomBlock(minimum, maximum).TranslateDirect(context);
            }
            if (context.CurrentSpace().IsNestedTransactSubSpace())
            {
                return new ComputationException("The random function can be used only on the top level of block computations");
            }
            return base.ReduceBlock(context);
        }

        /// <summary>
        /// Picks the constructor by seed: null gives the two-operand RandomOptionalExpression,
        /// otherwise the seed is passed as a third operand.
        /// </summary>
        protected override ExpressionNode CreateSeededClause()
        {
            if (seed == null)
            {
                return new RandomOptionalExpression(minimum, maximum);
            }
            return new RandomOptionalExpression(minimum, maximum, seed);
        }

        public override string ToString()
        {
            // Adds the seed as a third argument only when one is present, e.g. "random (0, 1)"
            // versus "random (0, 1, 42)".
            if (seed == null)
            {
                return "random (" + minimum + ", " + maximum + ")";
            }
            return "random (" + minimum + ", " + maximum + ", " + seed + ")";
        }
    }
}
