namespace App.Poisson
{
    using System.CodeDom;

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
    /// The normal distribution parameter expression.
    /// </summary>
    public class NormalParam : RandomBaseExpression
    {
        private readonly Expression m1;
        private readonly Expression m2;
        private readonly Expression rdescr;

        /// <summary>
        /// Initializes a new instance of the <see cref="NormalParam"/> class.
        /// </summary>
        /// <param name="unit">The definition unit.</param>
        /// <param name="m1">The first argument.</param>
        /// <param name="m2">The second argument.</param>
        protected NormalParam(DataUnit unit, Expression m1, Expression m2) : base(unit)
        {
            this.m1 = m1;
            this.m2 = m2;
            this.rdescr = null;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="NormalParam"/> class.
        /// </summary>
        /// <param name="m1">The first argument.</param>
        /// <param name="m2">The second argument.</param>
        public NormalParam(Expression m1, Expression m2) : base()
        {
            this.m1 = m1;
            this.m2 = m2;
            this.rdescr = null;
        }

        /// <summary>
        /// Returns a copy of the expression bound to the specified unit.
        /// </summary>
        /// <param name="unit">The definition unit</param>
        public override CodeGenerator Append(DataUnit unit)
        {
            // Both arguments are rebound to the new unit before the copy is built, so the copy
            // never shares unbound argument expressions with this node.
            Expression m1_ = m1.Derivative(unit);
            Expression m2_ = m2.Derivative(unit);
            return new NormalParam(unit, m1_, m2_);
        }

        /// <summary>
        /// Returns a copy of the expression bound to the specified unit.
        /// </summary>
        /// <param name="unit">The definition unit</param>
        public override CodeGenerator Prepend(DataUnit unit)
        {
            // Same as Append but through Gradient; the copy always carries the given unit, while
            // rdescr stays null in both constructors.
            Expression m1_ = m1.Gradient(unit);
            Expression m2_ = m2.Gradient(unit);
            return new NormalParam(unit, m1_, m2_);
        }

        /// <summary>
        /// Gets a descriptor of the expression.
        /// </summary>
        public override Marker ToDescriptor()
        {
            // A non-scalar argument yields the tertiary marker here instead of throwing; only
            // ToReference turns the same condition into an error.
            if ((! m1.Simplify().IsOption2())) 
            {
                return Marker.Tertiary;
            }
            else if ((! m2.Simplify().IsOption2())) 
            {
                return Marker.Tertiary;
            }
            else
            {
                return base.ToDescriptor();
            }
        }

        /// <summary>
        /// Defines the type of the expression.
        /// </summary>
        public override Marker ToReference()
        {
            // Both arguments are checked in order, so when both are non-scalar only the first one,
            // m1, is reported in the exception.
            if ((! m1.Normalize().IsOption2())) 
            {
                throw new InvalidTermException(m1, "The argument must be a scalar expression");
            }
            else if ((! m2.Normalize().IsOption2())) 
            {
                throw new InvalidTermException(m2, "The argument must be a scalar expression");
            }
            else
            {
                return base.ToReference();
            }
        }

        /// <summary>
        /// Translate the expression to the script text.
        /// </summary>
        /// <param name="target">The translation target.</param>
        public override string Translate(string target)
        {
            // The doubled braces are format escapes for literal braces in the script text. The
            // script binds the first argument as mu and the second as nu, and
            // GetBindingTranslation refers to those two names, so renaming one side breaks the
            // other.
            return string.Format("simulation.Bind({0}, function(mu) {{ return simulation.Bind({1}, function(nu) {{ return {2}; }}); }})", m1.Describe(target), m2.Describe(target), GetBindingTranslation());
        }

        /// <summary>
        /// Gets the binding translation.
        /// </summary>
        private string GetBindingTranslation()
        {
            // The names mu and nu must match the lambda parameters written by Translate.
            return "simulation.Return(TranslationOptionModule.NormalParam(mu, nu))";
        }

        /// <summary>
        /// Creates the code generator of the expression.
        /// </summary>
        /// <param name="types">The simulation code types.</param>
        public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
        {
            return new NormalParamBinding(this, types);
        }

        /// <summary>
        /// Creates the code generator of the expression with the specified arguments.
        /// </summary>
        /// <param name="types">The simulation code types.</param>
        /// <param name="args">The arguments.</param>
        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args)
        {
            return new NormalParamBinding(this, types, args);
        }

        /// <summary>
        /// Adds the class members.
        /// </summary>
        public override void EmitMember(CodeTypeMemberCollection classBody, SimulationCodeTypes types, CodeGenOptions options)
        {
            // EmitMember, EmitStatements and EmitFinalization pass the same five values to the
            // emitter; EmitStatementsAt and EmitInitialization emit nothing for this node.
            NormalParamEmitter.AddGeneratorMembers(classBody, types, options, source, m1, m2, rdescr);
        }

        /// <summary>
        /// Adds the statements.
        /// </summary>
        public override void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
        {
            NormalParamEmitter.AddGeneratorStatements(statements, types, options, source, m1, m2, rdescr);
        }

        /// <summary>
        /// Adds the statements at the specified position.
        /// </summary>
        public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int index)
        {
        }

        /// <summary>
        /// Adds the initialization statements.
        /// </summary>
        public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
        {
        }

        /// <summary>
        /// Adds the finalization statements.
        /// </summary>
        public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
        {
            NormalParamEmitter.AddGeneratorUpdateStatements(statements, types, options, source, m1, m2, rdescr);
        }

        /// <summary>
        /// Returns the function counterpart of the expression.
        /// </summary>
        public override Expression GetStatements()
        {
            return new NormalParamFunction(m1, m2);
        }

        /// <summary>
        /// Returns a string representing the expression.
        /// </summary>
        public override string ToString()
        {
            return "normalParam(" + m1 + ", " + m2 + ")";
        }

        /// <summary>
        /// Generates the code of the normal distribution parameter.
        /// </summary>
        protected class NormalParamBinding : DistributionBindingBase, IRoundOperator, ICodeGenerator
        {
            private readonly NormalParam expr;
            private readonly CodeExpression[] args;

            /// <summary>
            /// Creates an instance for the specified expression.
            /// </summary>
            /// <param name="expr">The expression.</param>
            /// <param name="types">The simulation code types.</param>
            public NormalParamBinding(NormalParam expr, SimulationCodeTypes types) : this(expr, types, null)
            {
            }

            /// <summary>
            /// Creates an instance for the specified expression.
            /// </summary>
            /// <param name="expr">The expression.</param>
            /// <param name="types">The simulation code types.</param>
            /// <param name="args">The arguments supplied together with the expression.</param>
            public NormalParamBinding(NormalParam expr, SimulationCodeTypes types, CodeExpression[] args)
            {
                this.expr = expr;
                this.args = args;
            }
            /// <summary>
            /// Indexed code is produced only when arguments were supplied and the context of the
            /// unit has indices; otherwise the supplied arguments are ignored and the plain form is
            /// emitted.
            /// </summary>
            private bool HasArgs
            {
                // A null args array, from the two-argument constructor, always selects the plain
                // form.
                get { return args != null && expr.source.GetContext().GetLayer() != null; }
            }

            /// <summary>
            /// Returns a value of the parameter.
            /// </summary>
            /// <param name="types">The simulation code types.</param>
            public virtual CodeExpression Render5(SimulationCodeTypes types)
            {
                // Each render method below picks the indexed or plain emitter call by the same
                // HasArgs rule, so the four stay consistent.
                if (! HasArgs)
                {
                    return NormalParamEmitter.CreateExpression(types, expr.source);
                }
                else
                {
                    return NormalParamEmitter.CreateExpressionWithArgs(types, args, expr.source);
                }
            }

            /// <summary>
            /// Returns a value of the parameter.
            /// </summary>
            /// <param name="types">The simulation code types.</param>
            public virtual CodeExpression RenderNegated(SimulationCodeTypes types)
            {
                if (! HasArgs)
                {
                    return NormalParamEmitter.CreateIndexedExpression(types, expr.source);
                }
                else
                {
                    return NormalParamEmitter.CreateIndexedExpressionWithArgs(types, args, expr.source);
                }
            }

            /// <summary>
            /// Returns a value of the parameter.
            /// </summary>
            /// <param name="types">The simulation code types.</param>
            public virtual CodeExpression RenderAlt(SimulationCodeTypes types)
            {
                if (! HasArgs)
                {
                    return NormalParamEmitter.CreateSpaceExpression(types, expr.source);
                }
                else
                {
                    return NormalParamEmitter.CreateSpaceExpressionWithArgs(types, args, expr.source);
                }
            }

            /// <summary>
            /// Returns a value of the parameter.
            /// </summary>
            /// <param name="types">The simulation code types.</param>
            public virtual CodeExpression CreateGenValue(SimulationCodeTypes types)
            {
                if (! HasArgs)
                {
                    return NormalParamEmitter.CreateValueExpression(types, expr.source);
                }
                else
                {
                    return NormalParamEmitter.CreateValueExpressionWithArgs(types, args, expr.source);
                }
            }
        }
    }
}
