using System;
using System.CodeDom;
using System.Diagnostics;
using App.Blocks;
using App.CodeGeneration;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using Model;
using Scoping;
using CodeGenerator = CodeDomAdapters.CodeGenerator;

namespace BlockComputations
{
    /// <summary>
    /// It represents a transact defined by its descriptor.
    /// </summary>
    public class DescribedTransact : ReferenceComputation
    {
        private readonly Mapper descriptor;

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public DescribedTransact(Mapper descriptor) : base(descriptor.Recipient())
        {
            this.descriptor = descriptor;
        }

        /// <summary>
        /// It binds the transact to the unit.
        /// </summary>
        public override CodeGenerator Append(DataUnit unit)
        {
            // Each binding instantiates a fresh descriptor, so every bound copy has its own result
            // and source units.
            Mapper idescr = this.descriptor.CreateRoot();
            // The unit being bound must be the result unit of the new instance. Any other unit
            // fails the assertion.
            Trace.Assert(Object.ReferenceEquals(unit, idescr.Result()), "unit == idescr.Result");
            // The source becomes an input of the result unit, so it is evaluated before the
            // transact.
            idescr.Result().GetInputs().Add(idescr.Recipient());
            // Returns a node built on the instantiated descriptor, leaving the original descriptor
            // unbound.
            return new DescribedTransact(idescr);
        }

        /// <summary>
        /// It registers the dependencies in the unit.
        /// </summary>
        public override CodeGenerator Prepend(DataUnit unit)
        {
            // Unlike Append, this registers the existing descriptor in place and returns this
            // node, without instantiating a new one.
            Trace.Assert(Object.ReferenceEquals(unit, this.descriptor.Result()), "unit == descr.Result");
            this.descriptor.Result().GetInputs().Add(this.descriptor.Recipient());
            // The owner's initialization owner becomes a child of the result unit, so it is tied
            // to the transact's result.
            this.descriptor.Result().GetChildren().Add(this.descriptor.Recipient().GetInitOwner());
            return this;
        }

        /// <summary>
        /// Return the runtime expression.
        /// </summary>
        public override Expression GetStatements()
        {
            return this.descriptor.BuildFlow();
        }
    }

    /// <summary>
    /// It represents triangular randomness.
    /// </summary>
    public class TriangularBlock : SpaceExpressionBase
    {
        private readonly Expression min;
        private readonly Expression median;
        private readonly Expression max;

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        protected TriangularBlock(DataUnit unit, Expression min, Expression median, Expression max) : base(unit)
        {
            this.min = min;
            this.median = median;
            this.max = max;
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public TriangularBlock(Expression min, Expression median, Expression max)
        {
            this.min = min;
            this.median = median;
            this.max = max;
        }

        /// <summary>
        /// It binds the expression to the unit.
        /// </summary>
        public override CodeGenerator Append(DataUnit unit)
        {
            // Binding is only allowed in a transact space. The assertion fires before any argument
            // is transformed.
            Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // Derivative is applied to each argument in the order min, median, max.
            return new TriangularBlock(unit, this.min.Derivative(unit), this.median.Derivative(unit), this.max.Derivative(unit));
        }

        /// <summary>
        /// It registers the expression in the unit.
        /// </summary>
        public override CodeGenerator Prepend(DataUnit unit)
        {
            Trace.Assert(unit.GetContext().IsTransactSpace(), "unit.Space.IsTransactSpace");
            // Registration uses Gradient where binding uses Derivative. Both return a new block
            // and leave this one unchanged.
            return new TriangularBlock(unit, this.min.Gradient(unit), this.median.Gradient(unit), this.max.Gradient(unit));
        }

        /// <summary>
        /// The internal type.
        /// </summary>
        public override Marker ToDescriptor()
        {
            // Lenient check: the first argument that is not scalar gives Tertiary. It must test
            // the same conditions as GetRequiredSpan.
            if (!this.min.Simplify().IsOption2())
            {
                return Marker.Tertiary;
            }
            else if (!this.median.Simplify().IsOption2())
            {
                return Marker.Tertiary;
            }
            else if (!this.max.Simplify().IsOption2())
            {
                return Marker.Tertiary;
            }
            else
            {
                return new Marker(TypeMask.OptionalNested);
            }
        }

        /// <summary>
        /// The checked type.
        /// </summary>
        public override Marker ToReference()
        {
            // Strict check: the first non-scalar argument throws, and that argument is named in
            // the error. With several bad arguments only the earliest, in min, median, max order,
            // is reported.
            if (!this.min.Normalize().IsOption2())
            {
                throw new InvalidTermException(this.min, "The argument must be a scalar expression");
            }
            if (!this.median.Normalize().IsOption2())
            {
                throw new InvalidTermException(this.median, "The argument must be a scalar expression");
            }
            if (!this.max.Normalize().IsOption2())
            {
                throw new InvalidTermException(this.max, "The argument must be a scalar expression");
            }
            return new Marker(TypeMask.OptionalNested);
        }

        /// <summary>
        /// It translates the expression to Qualeto.
        /// </summary>
        /// <param name="context">The specified context variable.</param>
        public override string Translate(String context)
        {
            // Doubled braces are Format escapes. {3} receives the inner return text from ToQualeto.
            var text = "simulation.Bind({0}, function(a) {{ return simulation.Bind({1}, function(b) {{ return simulation.Bind({2}, function(c) {{return {3}; }}); }}); }})";
            return String.Format(text,
                                 this.min.Describe(context),
                                 this.median.Describe(context),
                                 this.max.Describe(context),
                                 this.ToQualeto());
        }

        /// <summary>
        /// It returns a string representation of triangular randomness.
        /// </summary>
        private string ToQualeto()
        {
            // The names a, b and c must match the lambda parameters in ToScript. Renaming either
            // side breaks the generated script.
            return "simulation.Return(TranslationOptionModule.TriangularBlockExpression(a, b, c))";
        }

        /// <summary>
        /// Compile the corresponding code expression.
        /// </summary>
        public override ICodeGenerator CreateExpression(SimulationCodeTypes task)
        {
            // With no arguments the binding stores null, so CreateBlockExpression takes the simple
            // path.
            return new TriangularBlockBinding(this, task);
        }

        /// <summary>
        /// Compile the corresponding code expression with the arguments.
        /// </summary>
        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes task, CodeExpression[] argExprs)
        {
            return new TriangularBlockBinding(this, task, argExprs);
        }

        /// <summary>
        /// Generate the type members.
        /// </summary>
        public override void EmitMember(CodeTypeMemberCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options)
        {
            // Every emit phase passes the unit and all three arguments, in the same order, to
            // TriangularGeneratorBuilder.
            TriangularGeneratorBuilder.AddTriangularMember(resultCollection, task, options, this.expression, this.min, this.median, this.max);
        }

        /// <summary>
        /// Generate the initialization statements.
        /// </summary>
        public override void EmitStatements(CodeStatementCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options)
        {
            TriangularGeneratorBuilder.AddTriangularStatement(resultCollection, task, options, this.expression, this.min, this.median, this.max);
        }

        /// <summary>
        /// Generate the initialization statements.
        /// </summary>
        public override void EmitStatementsAt(CodeStatementCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options, int index)
        {
            TriangularGeneratorBuilder.AddTriangularIndexedStatement(resultCollection, task, options, index, this.expression, this.min, this.median, this.max);
        }

        /// <summary>
        /// Generate the prolog statements.
        /// </summary>
        public override void EmitInitialization(CodeStatementCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options)
        {
            TriangularGeneratorBuilder.AddTriangularStatementCore(resultCollection, task, options, this.expression, this.min, this.median, this.max);
        }

        /// <summary>
        /// Generate the epilog statements.
        /// </summary>
        public override void EmitFinalization(CodeStatementCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options)
        {
            TriangularGeneratorBuilder.AddTriangularStatementWrapped(resultCollection, task, options, this.expression, this.min, this.median, this.max);
        }

        /// <summary>
        /// Return the runtime expression.
        /// </summary>
        public override Expression GetStatements()
        {
            // The runtime function gets only the three arguments, not the unit.
            return new App.FunctionTerms.TriangularOptionalFunction(this.min, this.median, this.max);
        }

        /// <summary>
        /// It produces a string representation.
        /// </summary>
        public override String ToString()
        {
            return "triangular(" + min + ", " + median + ", " + max + ")";
        }

        /// <summary>
        /// Represents the random triangular compiler.
        /// </summary>
        protected class TriangularBlockBinding : DistributionBindingBase, IRoundOperator, ICodeGenerator
        {
            private readonly TriangularBlock owner;
            private readonly Expression min;
            private readonly Expression median;
            private readonly Expression max;
            private readonly CodeExpression[] argExprs;

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            public TriangularBlockBinding(TriangularBlock owner, SimulationCodeTypes task) : this(owner, task, null)
            {
            }

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            public TriangularBlockBinding(TriangularBlock owner, SimulationCodeTypes task, CodeExpression[] argExprs)
            {
                this.owner = owner;
                this.min = owner.min;
                this.median = owner.median;
                this.max = owner.max;
                this.argExprs = argExprs;
            }

            /// <summary>
            /// Whether the arguments are applied.
            /// </summary>
            private bool HasArguments()
            {
                // Both a non-null argument array and distribution type information on the unit's
                // context are required. If either is missing, the simple form is generated.
                return this.argExprs != null && owner.expression.GetContext().GetLayer() != null;
            }

            /// <summary>
            /// Generate the source.
            /// </summary>
            public virtual CodeExpression Render5(SimulationCodeTypes task)
            {
                // The render methods ignore argExprs and always pass the owner's unit together
                // with min, median and max.
                return TriangularGeneratorBuilder.BuildTriangular(task, owner.expression, this.min, this.median, this.max);
            }

            /// <summary>
            /// Generate the source.
            /// </summary>
            public virtual CodeExpression RenderNegated(SimulationCodeTypes task)
            {
                return TriangularGeneratorBuilder.BuildTriangularCore(task, owner.expression, this.min, this.median, this.max);
            }

            /// <summary>
            /// Generate the source.
            /// </summary>
            public virtual CodeExpression RenderAlt(SimulationCodeTypes task)
            {
                return TriangularGeneratorBuilder.BuildTriangularWrapped(task, owner.expression, this.min, this.median, this.max);
            }

            /// <summary>
            /// A static regular result without side effects, such as updating a target mutable variable.
            /// </summary>
            public virtual CodeExpression CreateGenValue(SimulationCodeTypes task)
            {
                // Without usable arguments the builder receives only the unit. The arguments are
                // passed only when HasArguments holds.
                if (!this.HasArguments())
                {
                    return TriangularGeneratorBuilder.BuildSimpleTriangular(task, owner.expression);
                }
                else
                {
                    return TriangularGeneratorBuilder.BuildTriangularWithArgs(task, this.argExprs, owner.expression);
                }
            }
        }
    }
}
