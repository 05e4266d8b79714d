using Blocks;
using C;
using Distributions;
using CodeDomAdapters;

namespace Simulation.Distributions
{
    /// <summary>
    /// Represents a static normal distribution.
    /// </summary>
    public class NormalFunction(Expression mu, Expression nu) : GeneratorBlock
    {
        /// <summary>
        /// Get the corresponding distribution.
        /// </summary>
        protected override CodeVisitor CreateBody()
        {
            // The generator block takes its body from here, passing mu and nu unchanged and in the
            // same order.
            return new NormalBlock(mu, nu);
        }

        /// <summary>
        /// Represent this object as string.
        /// </summary>
        public override string ToString()
        {
            return "normal(" + mu?.ToString() + ", " + nu?.ToString() + ")";
        }
    }
}
