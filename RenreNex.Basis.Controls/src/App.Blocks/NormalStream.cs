namespace App.Blocks
{
    using System.CodeDom;

    using App.CodeGeneration;
    using App.Evaluation;
    using App.Expressions;
    using App.Streams;
    using App.Translation;
    using CacheHoldingMetrics;
    using CacheMetricExpressions;
    using CodeDomAdapters;
    using global::Core;
    using global::ModelGraph;
    using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

    /// <summary>
    /// The stream of normally distributed values.
    /// </summary>
    public class NormalStream : ComputeNodeBase
    {
        private readonly DataUnit definitionUnit;
        private readonly Expression m1;
        private readonly Expression m2;

        /// <summary>
        /// Initializes a new instance of the <see cref="NormalStream"/> class.
        /// </summary>
        /// <param name="unit">the definition unit.</param>
        /// <param name="m1">Mean.</param>
        /// <param name="m2">Sigma.</param>
        protected NormalStream(DataUnit unit, Expression m1, Expression m2) : base()
        {
            this.definitionUnit = unit;
            this.m1 = m1;
            this.m2 = m2;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NormalStream"/> class.
        /// </summary>
        /// <param name="m1">Mean.</param>
        /// <param name="m2">Sigma.</param>
        public NormalStream(Expression m1, Expression m2) : base()
        {
            this.definitionUnit = null;
            this.m1 = m1;
            this.m2 = m2;
        }

        /// <summary>
        /// Returns the empty stream bound to the specified unit.
        /// </summary>
        /// <param name="unit">The definition unit</param>
        public override CodeGenerator Append(DataUnit unit)
        {
            // Appending a normal stream always gives an empty stream; the arguments are not
            // carried into the appended unit.
            return new EmptyStream().Append(unit);
        }

        /// <summary>
        /// Returns a copy of the expression bound to the specified unit.
        /// </summary>
        /// <param name="unit">The definition unit</param>
        public override CodeGenerator Prepend(DataUnit unit)
        {
            Expression m1_ = m1.Gradient(unit);
            Expression m2_ = m2.Gradient(unit);
            return new NormalStream(unit, m1_, m2_);
        }

        /// <summary>
        /// Lenient check used for descriptors: a non-scalar argument maps to an unknown mask
        /// instead of an error.
        /// </summary>
        private TypeMask CombineTypes(TypeMask mask1, TypeMask mask2)
        {
            if (TypeMask.IsOptional(mask1) && TypeMask.IsOptional(mask2))
            {
                return TypeMask.TypedFull;
            }
            return CounterDefaults.Unknown;
        }

        /// <summary>
        /// Strict check used for references. When both are non-scalar, the first argument is the
        /// one reported, because the second is blamed only if the first passed.
        /// </summary>
        private TypeMask CheckTypes(TypeMask mask1, TypeMask mask2)
        {
            if (TypeMask.IsOptional(mask1) && TypeMask.IsOptional(mask2))
            {
                return TypeMask.TypedFull;
            }
            if (TypeMask.IsOptional(mask1))
            {
                throw new InvalidTermException(m2, "Expected the second argument to be a scalar expression");
            }
            throw new InvalidTermException(m1, "Expected the first argument to be a scalar expression");
        }

        /// <summary>
        /// Gets a descriptor of the expression.
        /// </summary>
        public override Marker ToDescriptor()
        {
            return new Marker(CombineTypes(m1.Simplify().Options(), m2.Simplify().Options()));
        }

        /// <summary>
        /// Defines the type of the expression.
        /// </summary>
        public override Marker ToReference()
        {
            return new Marker(CheckTypes(m1.Normalize().Options(), m2.Normalize().Options()));
        }

        /// <summary>
        /// Converts the expression into the script text.
        /// </summary>
        public override string Translate(string target)
        {
            // Unlike NormalParam, this script text is laid out over several lines and names its
            // bindings m1 and m2; the doubled braces are escapes for literal braces.
            return string.Format("simulation.Bind({0}, function(m1) {{\n  return simulation.Bind({1}, function(m2) {{\n    return simulation.Return (TranslationOptionModule.NormalStream(m1, m2));\n  }})\n}})", m1.Describe(target), m2.Describe(target));
        }

        /// <summary>
        /// Creates the code generator of the expression.
        /// </summary>
        public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
        {
            return new NormalStreamBinding(this, types);
        }

        /// <summary>
        /// Creates the code generator of the expression with the specified arguments.
        /// </summary>
        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args)
        {
            return new NormalStreamBinding(this, types, args);
        }

        /// <summary>
        /// Adds the class members.
        /// </summary>
        public override void EmitMember(CodeTypeMemberCollection classBody, SimulationCodeTypes types, CodeGenOptions options)
        {
        }

        /// <summary>
        /// Adds the statements.
        /// </summary>
        public override void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
        {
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
        }

        /// <summary>
        /// Returns the stream node, or an empty stream within the initial unit.
        /// </summary>
        public override Expression GetStatements()
        {
            // A stream bound to the initial unit contributes no values, so an empty stream
            // expression is returned there; an unbound node (null unit) still yields the stream.
            if (definitionUnit == null || !definitionUnit.IsInitUnit())
            {
                return new NormalStreamNode(m1, m2);
            }
            return new EmptyStreamExpression();
        }

        /// <summary>
        /// Returns a string representing the expression.
        /// </summary>
        public override string ToString()
        {
            return "Stream.normal(" + m1 + ", " + m2 + ")";
        }

        /// <summary>
        /// Generates the code of the normal stream.
        /// </summary>
        protected class NormalStreamBinding : App.Expressions.CodeStreamBase, ICodeGenerator
        {
            private global::CacheMetricExpressions.IRoundOperator Second;
            private global::CacheMetricExpressions.IRoundOperator First;
            /// <summary>
            /// Both casts throw InvalidCastException if an argument's generator does not implement
            /// IRoundOperator.
            /// </summary>
            public NormalStreamBinding(NormalStream expr, SimulationCodeTypes types)
            {
                this.First = (IRoundOperator)expr.m1.CreateExpression(types);
                this.Second = (IRoundOperator)expr.m2.CreateExpression(types);
            }

            /// <summary>
            /// The same index arguments are passed to both the mean and sigma generators.
            /// </summary>
            public NormalStreamBinding(NormalStream expr, SimulationCodeTypes types, CodeExpression[] args)
            {
                this.First = (IRoundOperator)expr.m1.CreateIndexedExpression(types, args);
                this.Second = (IRoundOperator)expr.m2.CreateIndexedExpression(types, args);
            }

            /// <summary>
            /// Returns a value of the stream.
            /// </summary>
            /// <param name="types">the simulation code types.</param>
            public virtual CodeExpression GetInitExpression(SimulationCodeTypes types)
            {
                return NormalStreamEmitter.CreateRandomNormalMap(types, this.First, this.Second);
            }
        }
    }
}
