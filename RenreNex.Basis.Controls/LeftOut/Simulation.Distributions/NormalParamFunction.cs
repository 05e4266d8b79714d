using Blocks;
using C;
using Distributions;
using CodeDomAdapters;

namespace Simulation.Distributions
{
    /// <summary>
    /// Represents a static normal distribution with parameters.
    /// </summary>
    public class NormalParamFunction(Expression mu, Expression nu) : WrapperBlock
    {
        /// <summary>
        /// Get the corresponding distribution.
        /// </summary>
        protected override CodeVisitor CreateParamBody()
        {
            // The wrapper block takes its parameterised body from here, passing mu and nu
            // unchanged and in the same order.
            return new NormalParamBlock(mu, nu);
        }

        /// <summary>
        /// Represent this object as string.
        /// </summary>
        public override string ToString()
        {
            return "normalParam(" + mu?.ToString() + ", " + nu?.ToString() + ")";
        }
    }
}
