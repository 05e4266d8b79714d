/*
 * Represents a normal stream over mu and nu. The forward pass yields an empty stream. The backward
 * pass declares a single value slot in a fresh component and registers it in the caller's scope.
 * It then defines that slot as NormalStreamCode over the untransformed mu and nu and returns a
 * Handle to it.
 */
using C;
using a;
using Constructors;
using Modules;
using Simulation.Values;
using Translation.Expressions;
using CodeDomAdapters;
using Simulation.Qualeto.Blocks;

namespace Referencing
{
    /// <summary>
    /// Represents the normal stream expression.
    /// </summary>
    public class NormalStream(Expression mu, Expression nu) : Block
    {
        /// <summary>
        /// Incremented on every Backward call so that each component name is unique.
        /// </summary>
        private static long counter = 1;

        public override Expression Forward(CodeContext context)
        {
            return new EmptyStream().Forward(context);
        }

        /// <summary>
        /// Convert it to a normal stream.
        /// </summary>
        public override Expression Backward(CodeContext context)
        {
            CodeContext result = new ComponentBuilder(context.GetEnvironment(), "(normal-stream-" + (counter++) + ")").GetDefinitions().Declare("(value)");
            context.GetScope().Add(result);
            result.SetPolicy(Policies.DefaultPolicy);
            result.Define(new NormalStreamCode(mu, nu));

            return new Handle(result);
        }

        /// <summary>
        /// Represent this object as string.
        /// </summary>
        public override string ToString()
        {
            return "Stream.normal(" + mu?.ToString() + ", " + nu?.ToString() + ")";
        }
    }
}
