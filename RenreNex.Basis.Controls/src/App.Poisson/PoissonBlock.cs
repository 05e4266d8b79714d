#define TRACE

namespace App.Poisson
{
    using System.CodeDom;
    using System.Diagnostics;

    using App.Blocks;
    using App.CodeGeneration;
    using App.Functions;
    using CacheHoldingMetrics;
    using CacheMetricExpressions;
    using CodeDomAdapters;
    using global::Core;
    using global::ModelGraph;
    using CodeGenerator = global::CodeDomAdapters.CodeGenerator;


    /// <summary>
    /// The Poisson block expression defined within the transact space.
    /// </summary>
    public class PoissonBlock : SpaceExpressionBase
    {
        private readonly Expression m1;

        /// <summary>
        /// Initializes a new instance of the <see cref="PoissonBlock"/> class.
        /// </summary>
        /// <param name="unit">the definition unit.</param>
        /// <param name="m1">the argument.</param>
        protected PoissonBlock(DataUnit unit, Expression m1) : base(unit)
        {
            this.m1 = m1;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PoissonBlock"/> class.
        /// </summary>
        /// <param name="m1">the argument.</param>
        public PoissonBlock(Expression m1) : base ()
        {
            this.m1 = m1;
        }

        /// <summary>
        /// Returns a copy of the expression bound to the specified unit.
        /// </summary>
        /// <param name="unit">The definition unit</param>
        public override CodeGenerator Append(DataUnit unit)
        {
            // Trace is defined at the top of this file, so the assertion stays active in release
            // builds and fires when the unit is outside a transact space.
            Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            return new PoissonBlock(unit, m1.Derivative(unit));
        }

        /// <summary>
        /// Returns a copy of the expression bound to the specified unit.
        /// </summary>
        /// <param name="unit">The definition unit</param>
        public override CodeGenerator Prepend(DataUnit unit)
        {
            Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            return new PoissonBlock(unit, m1.Gradient(unit));
        }

        /// <summary>
        /// Gets a descriptor of the expression.
        /// </summary>
        public override Marker ToDescriptor()
        {
            // A non-scalar argument gives the tertiary marker; a scalar one always gives
            // OptionalNested, regardless of the base type.
            if (!m1.Simplify().IsOption2())
            {
                return Marker.Tertiary;
            }
            return new Marker(TypeMask.OptionalNested);
        }

        /// <summary>
        /// Defines the type of the expression.
        /// </summary>
        public override Marker ToReference()
        {
            if (!m1.Normalize().IsOption2())
            {
                throw new InvalidTermException(m1, "The argument must be a scalar expression");
            }
            return new Marker(TypeMask.OptionalNested);
        }

        /// <summary>
        /// Converts the expression into the script text.
        /// </summary>
        public override string Translate(string target)
        {
            // The lambda parameter a must match the name used in GetBindingTranslation.
            return string.Format("simulation.Bind({0}, function(a) {{ return {1}; }})", m1.Describe(target), GetBindingTranslation());
        }

        /// <summary>
        /// Gets the binding translation template to be used in the Translate method.
        /// </summary>
        private string GetBindingTranslation()
        {
            return "simulation.Return(TranslationOptionModule.PoissonBlockExpression(a))";
        }

        /// <summary>
        /// Creates the code generator of the expression.
        /// </summary>
        public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
        {
            return new PoissonBlockBinding(this, types);
        }

        /// <summary>
        /// Creates the code generator of the expression with the specified arguments.
        /// </summary>
        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args)
        {
            return new PoissonBlockBinding(this, types, args);
        }

        /// <summary>
        /// Adds the class members.
        /// </summary>
        public override void EmitMember(CodeTypeMemberCollection classBody, SimulationCodeTypes types, CodeGenOptions options)
        {
            PoissonEmitter.AddGeneratorMembers(classBody, types, options, expression, m1);
        }

        /// <summary>
        /// Adds the statements.
        /// </summary>
        public override void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
        {
            PoissonEmitter.AddGeneratorStatements(statements, types, options, expression, m1);
        }

        /// <summary>
        /// Adds the statements at the specified position.
        /// </summary>
        public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int index)
        {
            PoissonEmitter.AddIndexedGeneratorStatements(statements, types, options, index, expression, m1);
        }

        /// <summary>
        /// Adds the initialization statements.
        /// </summary>
        public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
        {
            PoissonEmitter.AddGeneratorStatementsUnbound(statements, types, options, expression, m1);
        }

        /// <summary>
        /// Adds the finalization statements.
        /// </summary>
        public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
        {
            PoissonEmitter.AddGeneratorStatementsPlain(statements, types, options, expression, m1);
        }

        /// <summary>
        /// Returns the function counterpart of the expression.
        /// </summary>
        public override Expression GetStatements()
        {
            return new PoissonFunction(m1);
        }

        /// <summary>
        /// Returns a string representing the expression.
        /// </summary>
        public override string ToString()
        {
            return "poisson(" + m1 + ")";
        }

        #region PoissonBlockBinding

        /// <summary>
        /// Generates the code of the Poisson block.
        /// </summary>
        protected class PoissonBlockBinding : DistributionBindingBase, IRoundOperator, ICodeGenerator
        {
            private readonly PoissonBlock expr;
            private readonly Expression m1;
            private readonly CodeExpression[] args;

            public PoissonBlockBinding(PoissonBlock expr, SimulationCodeTypes types) : this(expr, types, null)
            {
            }

            public PoissonBlockBinding(PoissonBlock expr, SimulationCodeTypes types, CodeExpression[] args)
            {
                this.expr = expr;
                this.m1 = expr.m1;
                this.args = args;
            }

            /// <summary>
            /// Only CreateGenValue consults HasArgs; the other render methods always emit the
            /// plain form and pass m1 instead of the arguments.
            /// </summary>
            private bool HasArgs
            {
                get { return args != null && expr.expression.GetContext().GetLayer() != null; }
            }

            /// <summary>
            /// Returns a value of the block.
            /// </summary>
            /// <param name="types">the simulation code types.</param>
            public virtual CodeExpression Render5(SimulationCodeTypes types)
            {
                return PoissonEmitter.CreateGenerator(types, expr.expression, m1);
            }

            /// <summary>
            /// Returns a value of the block.
            /// </summary>
            /// <param name="types">the simulation code types.</param>
            public virtual CodeExpression RenderNegated(SimulationCodeTypes types)
            {
                return PoissonEmitter.CreateGeneratorVariant(types, expr.expression, m1);
            }

            /// <summary>
            /// Returns a value of the block.
            /// </summary>
            /// <param name="types">the simulation code types.</param>
            public virtual CodeExpression RenderAlt(SimulationCodeTypes types)
            {
                return PoissonEmitter.CreateSeededGenerator(types, expr.expression, m1);
            }

            /// <summary>
            /// Returns a value of the block.
            /// </summary>
            /// <param name="types">the simulation code types.</param>
            public virtual CodeExpression CreateGenValue(SimulationCodeTypes types)
            {
                if (! HasArgs)
                {
                    return PoissonEmitter.CreateGeneratorDefault(types, expr.expression);
                }
                else
                {
                    return PoissonEmitter.CreateGeneratorWithArguments(types, args, expr.expression);
                }
            }
        }

        #endregion
    }
}
