/*
 * Represents a constant string in a model expression. It is its own derivative and gradient, and
 * it always reports the PooledNested mask. It renders as a CodePrimitiveExpression of the raw
 * string, while ToString and Describe use an escaped, quoted form.
 */
using System.CodeDom;
using App.Expressions;
using CodeDomAdapters;
using Core;
using ModelGraph;

namespace ModelExpressions
{
    public class StringLiteralBlock : SamplingTermBase
    {
        private readonly string value;

        public StringLiteralBlock(string value)
        {
            this.value = value;
        }

        /// <summary>
        /// A constant is unchanged by the transformation, so the same instance is returned rather
        /// than a copy.
        /// </summary>
        public override Expression Derivative(DataUnit unit)
        {
            return this;
        }

        public override Expression Gradient(DataUnit unit)
        {
            return this;
        }

        /// <summary>
        /// The mask does not depend on the string's content, so Simplify and Normalize agree for
        /// every value.
        /// </summary>
        public override Marker Simplify()
        {
            return new Marker(TypeMask.PooledNested);
        }

        public override Marker Normalize()
        {
            return new Marker(TypeMask.PooledNested);
        }

		public override string Describe(string indent)
		{
			// ToString returns the value as a quoted, escaped literal. It is inserted as such.
			return "simulation.Return(TranslationOptionModule.FromString(" + ToString() + "))";
		}

		public override ICodeGenerator CreateExpression(SimulationCodeTypes unit)
		{
			return new StringLiteralExpression (this, unit);
		}
		
		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes unit, CodeExpression[] parameters)
		{
			return new StringLiteralExpression (this, unit, parameters);
		}
		
		/// <summary>
		/// Backslashes are doubled first so that the backslashes added by later replacements are
		/// not doubled again. For example, the value a"b\c becomes "a\"b\\c", including the
		/// surrounding quotes. A null value throws NullReferenceException on the first Replace.
		/// </summary>
		public override string ToString()
		{
			return "\"" + 
				value.Replace ("\\", "\\\\").
					Replace ("\t", "\\t").
					Replace ("\r", "\\r").
					Replace ("\n", "\\n").
					Replace ("\"", "\\\"")
				+ "\"";
		}
		
		private class StringLiteralExpression : global::CacheMetricExpressions.ITupleOperator, ICodeGenerator
		{
			private string Value;
			/// <summary>
			/// Both constructors copy only the parent's string, so plain and indexed use yield the
			/// same literal.
			/// </summary>
			public StringLiteralExpression(StringLiteralBlock parent, SimulationCodeTypes unit)
			{
				this.Value = parent.value;
			}

			public StringLiteralExpression(StringLiteralBlock parent, SimulationCodeTypes unit, CodeExpression[] parameters)
			{
				this.Value = parent.value;
			}
			
			public virtual CodeExpression GetTupleExpression(SimulationCodeTypes unit)
			{
				// Holds the raw, unescaped string, because CodeDom code generators apply their own
				// escaping when they emit a primitive string.
				return new CodePrimitiveExpression (this.Value);
			}
		}
	}
}
