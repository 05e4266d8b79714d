/*
 * Represents a normal distribution over mu and nu whose behaviour depends on its position in a
 * block computation. At the top level, Forward and Backward delegate to a static NormalFunction.
 * Inside a block they return an error computation, and anywhere else they defer to the
 * chained-block base class.
 */
using a;
using Blocks;
using C;
using Constructors;
using Distributions;
using CodeDomAdapters;

namespace Simulation.Distributions
{
    /// <summary>
    /// Represents a normal distribution within a block computation.
    /// </summary>
    public class NormalBlockFunction : ChainedBlock
    {
        private Expression mu;
        private Expression nu;

        public NormalBlockFunction(Expression mu, Expression nu)
        {
            this.mu = mu;
            this.nu = nu;
        }

        public NormalBlockFunction(Expression mu, Expression nu, Expression comp) : base(comp)
        {
            this.mu = mu;
            this.nu = nu;
        }

        /// <summary>
        /// The top-level check comes first, so an environment that reports both top level and
        /// inside-block takes the static path. The optional Computation is not passed to
        /// NormalFunction.
        /// </summary>
        public override Expression Forward(CodeContext env)
        {
            if (env.GetEnvironment().IsTopLevel())
            {
                return new NormalFunction(mu, nu).Forward(env);
            }
            else if (env.GetEnvironment().IsInsideBlock())
            {
                return new ErrorComputation("The normal function can be used only on the top level of block computations");
            }
            else
            {
                return base.Forward(env);
            }
        }

        /// <summary>
        /// Mirrors Forward, with the same three-way choice and the same error message.
        /// </summary>
        public override Expression Backward(CodeContext env)
        {
            if (env.GetEnvironment().IsTopLevel())
            {
                return new NormalFunction(mu, nu).Backward(env);
            }
            else if (env.GetEnvironment().IsInsideBlock())
            {
                return new ErrorComputation("The normal function can be used only on the top level of block computations");
            }
            else
            {
                return base.Backward(env);
            }
        }

        /// <summary>
        /// Get the corresponding distribution.
        /// </summary>
        protected override CodeVisitor CreateBlockBody()
        {
            // Passes Computation to NormalInitBlock only when it is non-null.
            if (Computation == null)
            {
                return new NormalInitBlock(mu, nu);
            }
            else
            {
                return new NormalInitBlock(mu, nu, Computation);
            }
        }

        /// <summary>
        /// Represent this object as string.
        /// </summary>
        public override string ToString()
        {
            // Includes the computation as a third argument only when it is present, for example
            // "normal (m, s, c)".
            if (Computation == null)
            {
                return "normal (" + mu?.ToString() + ", " + nu?.ToString() + ")";
            }
            else
            {
                return "normal (" + mu?.ToString() + ", " + nu?.ToString() + ", " + Computation?.ToString() + ")";
            }
        }
    }
}
