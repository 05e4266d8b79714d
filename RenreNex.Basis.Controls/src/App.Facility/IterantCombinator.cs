using App.Blocks;
using App.Expressions;
using CodeDomAdapters;
using ModelGraph;
using Expressions;

namespace App.Facility
{
	/// <summary>
	/// An expression creating a new iterant value.
	/// </summary>
	public class IterantCombinator : ComputationFunction
    {
        /// <summary>
        /// This counter yields ids "(iterant-1)", "(iterant-2)", and so on, shared by all instances
        /// and both static entry points.
        /// </summary>
        static long nextId = 1L;

        readonly CodeGenerator g;

        /// <summary>
        /// Initializes a new instance of the <see cref="IterantCombinator"/> class.
        /// </summary>
        /// <param name="g">The original value.</param>
		public IterantCombinator(CodeGenerator g)
        {
            this.g = g;
        }

        /// <summary>
        /// Evaluate the contents of the expression.
        /// </summary>
        public override Expression Derivative(DataUnit z)
        {
            // Strict mode builds a nested finite block, while lazy mode only creates a cell
            // holding the generator. The static methods below do the same for callers that have no
            // instance.
            return FiniteBlock.CreateNested(z, new ConstraintGenerator(this.g));
        }

        /// <summary>
        /// Evaluate the contents of the expression.
        /// </summary>
		public static Expression EvaluateWith(DataUnit z, CodeGenerator g)
        {
            return FiniteBlock.CreateNested(z, new ConstraintGenerator(g));
		}

        /// <summary>
        /// Evaluate the contents of the expression.
        /// </summary>
        public override Expression Gradient(DataUnit z)
        {
            return CreateIterant(z, this.g);
        }

        /// <summary>
        /// Evaluate the contents of the expression.
        /// </summary>
		public static Expression EvaluateLazyWith(DataUnit z, CodeGenerator g)
        {
            return CreateIterant(z, g);
		}

        /// <summary>
        /// Create the iterant value.
        /// </summary>
        static Expression CreateIterant(DataUnit z, CodeGenerator g)
        {
            var space = z.GetContext();
            var id = "(iterant-" + nextId++ + ")";
            var value = new ProcessBuilder(space, id).Value().Lookup("(value)");
            // The cell is registered first, and only afterwards is its category and value set.
            z.GetInputs().Add(value);
            value.SetCategory(Status.Value4);
            value.SetValue(g);
            return new MapReference(value);
        }

        /// <summary>
        /// Show.
        /// </summary>
        public override string ToString()
        {
            // The generator's own ToString is embedded in the text.
            return "iterant (" + g + ")";
        }
    }
}
