using System.CodeDom;

namespace ModelExpressions
{
    /// <summary>
    /// Represents the operation that returns the attribute of the current transact.
    /// </summary>
    public class TransactFunction : global::App.Expressions.SamplingTermBase
    {
        private string attributeName;
        private global::ModelGraph.DataUnit unit;
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="attrName">The name of the attribute.</param>
        public TransactFunction(string attrName)
        {
            this.unit = null;
            this.attributeName = attrName;
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="unit">The unit of computation.</param>
        /// <param name="attrName">The name of attribute.</param>
        public TransactFunction(global::ModelGraph.DataUnit unit, string attrName)
        {
            this.unit = unit;
            this.attributeName = attrName;
        }

        /// <summary>
        /// Substitutes the terms with other expression.
        /// </summary>
        /// <param name="unit">The computation unit to translate</param>
        public override global::CodeDomAdapters.Expression Derivative(global::ModelGraph.DataUnit unit)
        {
            // The original unit is dropped and the term is rebound to the unit being translated.
            // The attribute name is kept.
            return new global::ModelExpressions.TransactFunction(unit, this.attributeName);
        }

        /// <summary>
        /// Substitutes the indices and returns a new term.
        /// </summary>
        /// <param name="unit">The computation unit to translate</param>
        public override global::CodeDomAdapters.Expression Gradient(global::ModelGraph.DataUnit unit)
        {
            return new global::ModelExpressions.TransactFunction(unit, this.attributeName);
        }

        /// <summary>
        /// Returns an initial, possibly non-recursive expression that defines how to initially calculate the term.
        /// </summary>
        public override global::ModelGraph.Marker Simplify()
        {
            // The attribute type is always Optional, without looking at the attribute, so no type
            // error is raised here.
            return new global::ModelGraph.Marker(global::ModelGraph.TypeMask.Optional);
        }

        /// <summary>
        /// Returns a final, possibly non-recursive expression that defines how to initially calculate the term.
        /// </summary>
        public override global::ModelGraph.Marker Normalize()
        {
            return new global::ModelGraph.Marker(global::ModelGraph.TypeMask.Optional);
        }

        /// <summary>
        /// Accepts the code generator visitor.
        /// </summary>
        public override string Describe(string v)
        {
            // The attribute name is inserted as raw script text without quoting, so it must
            // already be a valid script identifier.
            return string.Format("simulation.Return (TranslationOptionModule.TransactAttribute ({0}))", this.attributeName);
        }

        /// <summary>
        /// Accepts the code generator visitor.
        /// </summary>
        /// <param name="g">The code generator visitor.</param>
        public override global::Core.ICodeGenerator CreateExpression(global::ModelGraph.SimulationCodeTypes g)
        {
            return new global::ModelExpressions.TransactFunction.TransactBinding(this, g);
        }

        /// <summary>
        /// Accepts the code generator visitor.
        /// </summary>
        /// <param name="g">The code generator visitor.</param>
        public override global::Core.ICodeGenerator CreateIndexedExpression(global::ModelGraph.SimulationCodeTypes g, CodeExpression[] args)
        {
            return new global::ModelExpressions.TransactFunction.TransactBinding(this, g, args);
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            return "transact." + this.attributeName;
        }

        /// <summary>
        /// Represents the operation that returns the attribute of the current transact.
        /// </summary>
        protected class TransactBinding : global::CacheMetricExpressions.IRoundOperator, global::Core.ICodeGenerator
        {
            private string attributeName;
            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            /// <param name="op">The parent operation.</param>
            /// <param name="g">The code generator visitor.</param>
            public TransactBinding(global::ModelExpressions.TransactFunction op, global::ModelGraph.SimulationCodeTypes g)
            {
                // Only the attribute name is captured. The generator and the index arguments are
                // not used by this binding.
                this.attributeName = op.attributeName;
            }

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            /// <param name="op">The parent operation.</param>
            /// <param name="g">The code generator visitor.</param>
            /// <param name="args">The target expressions.</param>
            public TransactBinding(global::ModelExpressions.TransactFunction op, global::ModelGraph.SimulationCodeTypes g, CodeExpression[] args)
            {
                this.attributeName = op.attributeName;
            }

            /// <summary>
            /// Returns the code expression that corresponds to the term.
            /// </summary>
            /// <param name="g">The code generation visitor.</param>
            public virtual CodeExpression Render5(global::ModelGraph.SimulationCodeTypes g)
            {
                return global::Model.ParameterConverter.ConvertToDouble(this.attributeName);
            }

            /// <summary>
            /// Returns the code expression that corresponds to the term.
            /// </summary>
            /// <param name="g">The code generation visitor.</param>
            public virtual CodeExpression RenderNegated(global::ModelGraph.SimulationCodeTypes g)
            {
                return global::Model.ParameterConverter.ConvertToInt32(this.attributeName);
            }

            /// <summary>
            /// Returns the code expression that corresponds to the term.
            /// </summary>
            /// <param name="g">The code generation visitor.</param>
            public virtual CodeExpression RenderAlt(global::ModelGraph.SimulationCodeTypes g)
            {
                return global::Model.ParameterConverter.ConvertToBoolean(this.attributeName);
            }
        }
    }
}
