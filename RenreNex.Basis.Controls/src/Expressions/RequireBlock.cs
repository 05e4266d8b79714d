using System.CodeDom;
using App.Expressions;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;

namespace Expressions
{
    /// <summary>
    /// It represents the requireBlock method.
    /// </summary>
    public class RequireBlock : SamplingTermBase
    {
        private Expression x;

        /// <summary>
        /// Initializes a new instance of the RequireBlock class.
        /// </summary>
        /// <param name="what">the expression we are interesting in</param>
        public RequireBlock(Expression what)
        {
            this.x = what;
        }

		/// <summary>
		/// Create and return a new pure expression by the specified simulation context.
		/// </summary>
		/// <param name="context">the specified simulation context</param>
		/// <returns>a new pure expression</returns>
		public override Expression Derivative(DataUnit context)
        {
            return new RequireBlock(
                this.x.Derivative(context));
        }

		/// <summary>
		/// Create and return a new structured expression by the specified simulation context.
		/// </summary>
		/// <param name="context">the specified simulation context</param>
		/// <returns>a new structured expression</returns>
		public override Expression Gradient(DataUnit context)
        {
            return new RequireBlock(
                    this.x.Gradient(context));
        }

        private TypeMask TypeAttr(TypeMask opt_x)
        {
            // Only a Tagged mask, meaning a block expression, is accepted; the argument's mask
            // passes through unchanged.
            if (!TypeMask.IsTagged(opt_x))
                return CounterDefaults.Unknown;
            return opt_x;
        }

        private TypeMask LeftTypeAttr(TypeMask opt_x)
        {
            // Throws with the argument as the failing term, so the error points at x rather than
            // at requireBlock.
            if (!TypeMask.IsTagged(opt_x))
                throw new InvalidTermException(this.x, "The argument must be a block expression");
            return opt_x;
        }

		/// <summary>
		/// Get an expression information for this node.
		/// </summary>
		/// <returns>an expression information</returns>
		public override Marker Simplify()
        {
            return new Marker(this.TypeAttr(this.x.Simplify().Options()));
        }

		/// <summary>
		/// Get an expression information for this node as the left value.
		/// </summary>
		/// <returns>an expression information</returns>
		public override Marker Normalize()
        {
            return new Marker(this.LeftTypeAttr(this.x.Normalize().Options()));
        }

        /// <summary>
        /// Translate an expression to a corresponded translation option.
        /// </summary>
        /// <param name="ident">the specified indentation</param>
        public override string Describe(string ident)
        {
            // requireBlock adds nothing to the simulation script; it only type-checks x, and the
            // script is x's own.
            return this.x.Describe(ident);
        }

        /// <summary>
        /// Translate to an executable expression.
        /// </summary>
        /// <param name="command">the command in which the expressin is used</param>
        public override ICodeGenerator CreateExpression(SimulationCodeTypes command)
        {
            return new RequireBlockCode(this, command);
        }

        /// <summary>
        /// Translate to an executable expression with the specified arguments.
        /// </summary>
        /// <param name="command">the command in which the expressin is used</param>
        /// <param name="args">the arguments passed to the expression</param>
        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes command, CodeExpression[] args)
        {
            return new RequireBlockCode(this, command, args);
        }

        /// <summary>
        /// Return a string that represents the expression.
        /// </summary>
        /// <returns>a string</returns>
        public override string ToString()
        {
            return "requireBlock(" + this.x + ")";
        }

        /// <summary>
        /// It represents a translator of the requireBlock expression.
        /// </summary>
		protected class RequireBlockCode : ISubtractOperator, ICodeGenerator
        {
            /// <summary>
            /// The argument's generator is built once in the constructor and must implement
            /// ISubtractOperator, or the cast throws.
            /// </summary>
            private ISubtractOperator what;

            /// <summary>
            /// Initialize an instance of the RequireBlockCode class
            /// </summary>
            /// <param name="expression">the expression we are translating</param>
            /// <param name="command">the command</param>
            public RequireBlockCode(RequireBlock expression, SimulationCodeTypes command)
            {
                this.what = (ISubtractOperator)expression.x.CreateExpression(command);
            }

            /// <summary>
            /// Initialize an instance of the RequireBlockCode class
            /// </summary>
            /// <param name="expression">the expression we are interested in</param>
            /// <param name="command">the executing command</param>
            /// <param name="args">the expression arguments</param>
            public RequireBlockCode(RequireBlock expression, SimulationCodeTypes command, CodeExpression[] args)
            {
                this.what = (ISubtractOperator)expression.x.CreateIndexedExpression(command, args);
            }

			/// <summary>
			/// Translate to a C# expression.
			/// </summary>
			/// <param name="command">the command in which the expressin is used</param>
			/// <returns>a C# expression</returns>
			public virtual CodeExpression Render(SimulationCodeTypes command)
            {
                // Emits exactly the argument's code; the wrapper exists only for the type check.
                return this.what.Render(command);
            }
        }
    }
}
