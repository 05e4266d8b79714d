using System;
using App.Expressions;
using CodeDomAdapters;
using ModelGraph;

namespace Expressions
{
    /// <summary>
    /// It represents an expression that cannot be translated.
    /// </summary>
    public class UnsupportedExpression : ComputationFunction
    {
        /// <summary>
        /// The operands and name are stored but neither Specialize nor Generalize uses them.
        /// </summary>
        private Expression left;
        private string name;
        private Expression right;

        /// <summary>
        /// Initializes a new instance of the UnsupportedExpression class.
        /// </summary>
        /// <param name="left">the first expression</param>
        /// <param name="name">the name</param>
        /// <param name="right">the second expression</param>
        public UnsupportedExpression(Expression left, string name, Expression right)
        {
            this.left = left;
            this.name = name;
            this.right = right;
        }

        /// <summary>
        /// The operation is not supported.
        /// </summary>
        /// <param name="context">the specified simulation context</param>
        public override Expression Derivative(DataUnit context)
        {
            // Any attempt to translate this node ends the translation with NotSupportedException.
            throw new NotSupportedException();
        }

        /// <summary>
        /// The operation is not supported.
        /// </summary>
        /// <param name="context">the specified simulation context</param>
        public override Expression Gradient(DataUnit context)
        {
            // The structured form fails in the same way as the pure form.
            throw new NotSupportedException();
        }
    }
}
