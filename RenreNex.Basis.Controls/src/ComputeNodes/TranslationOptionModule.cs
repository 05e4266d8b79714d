using System;
using System.CodeDom;
using System.Diagnostics;
using App.Blocks;
using App.CodeGeneration;
using App.Evaluation;
using App.Facility;
using App.FunctionTerms;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using ModelExpressions;
using CacheHoldingMetrics;
using CodeGenerator = CodeDomAdapters.CodeGenerator;

namespace ComputeNodes
{
    /// <summary>
    /// The timeout block.
    /// </summary>
    public class TimeoutBlock : ComputeNodeBase
    {
        /// <summary>
        /// Unit that this node is bound to. Prepend asserts that it receives this exact instance.
        /// </summary>
        private readonly DataUnit unit;
        /// <summary>
        /// Timeout interval argument. Its style must be optional, or CheckMask rejects it.
        /// </summary>
        private readonly DataUnit interval;
        /// <summary>
        /// Block computation argument. Its style must be tagged, or CheckMask rejects it.
        /// </summary>
        private readonly DataUnit block;
        /// <summary>
        /// Unit read lazily inside the generated script through simulation.Delay, so it is
        /// registered as a child rather than as an input.
        /// </summary>
        private readonly DataUnit delayed;
        private readonly DataUnit entity;

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public TimeoutBlock(DataUnit unit, DataUnit interval, DataUnit block, DataUnit delayed, DataUnit entity)
        {
            this.unit = unit;
            this.interval = interval;
            this.block = block;
            this.delayed = delayed;
            this.entity = entity;
        }

        /// <summary>
        /// It binds the expression to the unit.
        /// </summary>
        public override CodeGenerator Append(DataUnit u)
        {
            // Binding does not keep this node. It hands the bound unit to a fresh
            // ExpressionBuilder, so the unit-specific state lives there.
            return new App.Blocks.ExpressionBuilder().Append(u);
        }

        /// <summary>
        /// It registers the dependencies in the unit.
        /// </summary>
        public override CodeGenerator Prepend(DataUnit u)
        {
            // Prepend must be called with the same unit passed to the constructor. A different
            // instance means the dependency lists below would be attached to the wrong unit.
            Trace.Assert(Object.ReferenceEquals(u, this.unit), "unit == value");
            // Delayed and entity are children of this unit. Entity is added again as an input
            // below, so it appears in both lists; removing either entry changes how the unit is
            // ordered or owned.
            u.GetChildren().Add(this.delayed);
            u.GetChildren().Add(this.entity);
            // Interval and block are inputs only. Translate reads them eagerly through Bind, so
            // they have to be ready before this unit.
            u.GetInputs().Add(this.interval);
            u.GetInputs().Add(this.block);
            u.GetInputs().Add(this.entity);
            return this;
        }

        /// <summary>
        /// Infer the result mask.
        /// </summary>
        private TypeMask InferMask(TypeMask intervalMask, TypeMask blockMask)
        {
            // The interval is checked before the block. For ToDescriptor the order does not
            // matter, because both failures give Unknown.
            if (!TypeMask.IsOptional(intervalMask))
            {
                return CounterDefaults.Unknown;
            }
            if (!TypeMask.IsTagged(blockMask))
            {
                return CounterDefaults.Unknown;
            }
            // The result is tagged and optional only when both arguments pass.
            return TypeMask.TaggedOptional;
        }

        /// <summary>
        /// Check the argument masks and return the result mask.
        /// </summary>
        private TypeMask CheckMask(TypeMask intervalMask, TypeMask blockMask)
        {
            if (!TypeMask.IsOptional(intervalMask))
            {
                // The exception names the interval unit, so the reported location points at the
                // bad argument rather than at this block.
                throw new InvalidUnitException(this.interval, "Expected the timeout interval");
            }
            if (!TypeMask.IsTagged(blockMask))
            {
                throw new InvalidUnitException(this.block, "Expected the Block computation");
            }
            return TypeMask.TaggedOptional;
        }

        /// <summary>
        /// The internal type.
        /// </summary>
        public override Marker ToDescriptor()
        {
            // Reading masks from the argument styles never throws here. A malformed argument
            // yields an Unknown marker.
            return new Marker(this.InferMask(this.interval.GetStyle().Options(), this.block.GetStyle().Options()));
        }

        /// <summary>
        /// The checked type.
        /// </summary>
        public override Marker ToReference()
        {
            // Throws InvalidUnitException when an argument has the wrong mask. This is the place
            // where type errors in a timeout block surface.
            return new Marker(this.CheckMask(this.interval.GetStyle().Options(), this.block.GetStyle().Options()));
        }

        /// <summary>
        /// It translates the expression to Qualeto.
        /// </summary>
        /// <param name="context">The specified context variable.</param>
        public override string Translate(String context)
        {
            // Literal braces in the script are doubled because the text goes through
            // String.Format. A single brace added here would make Format throw FormatException.
            var text = "simulation.Bind({0}.get_Map().eval().get_Item({1}), function(dt) {{\n" +
                       "  return simulation.Bind({0}.get_Map().eval().get_Item({2}), function(block) {{\n" +
                       "    var x = simulation.Delay(function() {{ return {0}.get_Map().eval().get_Item({3}); }});\n" +
                       "    return simulation.Return(TranslationOptionModule.TimeoutBlock (dt, block, x));\n" +
                       "  }})\n" +
                       "}})";
            // Placeholder mapping: {0} context, {1} interval id, {2} block id, {3} delayed id. The
            // context is repeated in every map lookup.
            return String.Format(text,
                                 context,
                                 this.interval.GetId(),
                                 this.block.GetId(),
                                 this.delayed.GetId());
        }

        /// <summary>
        /// Compile the corresponding code expression.
        /// </summary>
        public override ICodeGenerator CreateExpression(SimulationCodeTypes task)
        {
            // The binding resolves the argument code generators immediately in its constructor, so
            // a cast failure surfaces here rather than at Render time.
            return new TimeoutBlockBinding(this, task);
        }

        /// <summary>
        /// Compile the corresponding code expression with the arguments.
        /// </summary>
        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes task, CodeExpression[] argExprs)
        {
            // Same as CreateExpression, but every argument is compiled with the same argExprs.
            return new TimeoutBlockBinding(this, task, argExprs);
        }

        /// <summary>
        /// Generate the type members.
        /// </summary>
        public override void EmitMember(CodeTypeMemberCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options)
        {
        }

        /// <summary>
        /// Generate the initialization statements.
        /// </summary>
        public override void EmitStatements(CodeStatementCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options)
        {
        }

        /// <summary>
        /// Generate the initialization statements.
        /// </summary>
        public override void EmitStatementsAt(CodeStatementCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options, int index)
        {
        }

        /// <summary>
        /// Generate the prolog statements.
        /// </summary>
        public override void EmitInitialization(CodeStatementCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options)
        {
        }

        /// <summary>
        /// Generate the epilog statements.
        /// </summary>
        public override void EmitFinalization(CodeStatementCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options)
        {
        }

        /// <summary>
        /// It produces a string representation.
        /// </summary>
        public override String ToString()
        {
            // Priority zero is treated as an unnamed or internal unit and gets the fixed label.
            // Any other priority defers to the unit's own description.
            if (this.unit.GetPriority() == 0)
            {
                return "timeout-block..";
            }
            else
            {
                return this.unit.Describe();
            }
        }

        /// <summary>
        /// Return the runtime expression.
        /// </summary>
        public override Expression GetStatements()
        {
            return new TimeoutBlockExpression(CodeGenerator.Unwrap(this.interval.GetValue()),
                                              CodeGenerator.Unwrap(this.block.GetValue()),
                                              CodeGenerator.Unwrap(this.delayed.GetValue()));
        }

        /// <summary>
        /// Represents the compiler.
        /// </summary>
        protected class TimeoutBlockBinding : ISubtractOperator, ICodeGenerator
        {
            private readonly IRoundOperator interval;
            private readonly ISubtractOperator block;
            private readonly ISubtractOperator delayed;

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            public TimeoutBlockBinding(TimeoutBlock owner, SimulationCodeTypes task)
            {
                // The interval generator must implement IRoundOperator. Any other kind makes this
                // cast throw InvalidCastException while the binding is built.
                this.interval = (IRoundOperator)owner.interval.GetValue().CreateExpression(task);
                // Block and delayed must compile to ISubtractOperator, or these casts throw.
                this.block = (ISubtractOperator)owner.block.GetValue().CreateExpression(task);
                this.delayed = (ISubtractOperator)owner.delayed.GetValue().CreateExpression(task);
            }

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            public TimeoutBlockBinding(TimeoutBlock owner, SimulationCodeTypes task, CodeExpression[] argExprs)
            {
                this.interval = (IRoundOperator)owner.interval.GetValue().CreateIndexedExpression(task, argExprs);
                this.block = (ISubtractOperator)owner.block.GetValue().CreateIndexedExpression(task, argExprs);
                this.delayed = (ISubtractOperator)owner.delayed.GetValue().CreateIndexedExpression(task, argExprs);
            }

            /// <summary>
            /// Generate the source.
            /// </summary>
            public virtual CodeExpression Render(SimulationCodeTypes task)
            {
                // The order interval, block, delayed must match the parameter order
                // TimeoutExpression.Build expects.
                return TimeoutExpression.Build(task, this.interval, this.block, this.delayed);
            }
        }

        /// <summary>
        /// It expresses the timeout block entity.
        /// </summary>
        public class EmptyTimeoutBlock : UnsupportedComputeNode
        {
            private readonly TimeoutBlock timeout;

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            public EmptyTimeoutBlock(TimeoutBlock timeout)
            {
                // Only the owner's entity unit is used, and only in the Prepend assertion.
                this.timeout = timeout;
            }

            /// <summary>
            /// Bind the unit.
            /// </summary>
            public override CodeGenerator Append(DataUnit u)
            {
                // An entity unit is never bound by itself. Calling Append here always throws.
                throw new InvalidOperationException();
            }

            /// <summary>
            /// Register the unit.
            /// </summary>
            public override CodeGenerator Prepend(DataUnit u)
            {
                // The placeholder may only be registered on the owner's entity unit. It adds no
                // dependencies, because TimeoutBlock.Prepend already lists entity as a child and
                // an input.
                Trace.Assert(Object.ReferenceEquals(u, timeout.entity), "unit == timeout.entity");
                return this;
            }

            /// <summary>
            /// The internal type.
            /// </summary>
            public override Marker ToDescriptor()
            {
                // Both the internal and the checked type are Volatile, so this node never fails
                // type checking.
                return new Marker(TypeMask.Volatile);
            }

            /// <summary>
            /// The checked type.
            /// </summary>
            public override Marker ToReference()
            {
                return new Marker(TypeMask.Volatile);
            }

            /// <summary>
            /// It translates the expression to Qualeto.
            /// </summary>
            /// <param name="context">The specified context variable.</param>
            public override string Translate(String context)
            {
                // The entity carries no value of its own in the script, so it always returns None.
                return "simulation.Return(TranslationOptionModule.None())";
            }

            /// <summary>
            /// Generate type members.
            /// </summary>
            public override void EmitMember(CodeTypeMemberCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options)
            {
            }

            /// <summary>
            /// Generate the initialization statements.
            /// </summary>
            public override void EmitStatements(CodeStatementCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options)
            {
            }

            /// <summary>
            /// Generate the initialization statements.
            /// </summary>
            public override void EmitStatementsAt(CodeStatementCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options, int index)
            {
            }

            /// <summary>
            /// Generate the prolog statements.
            /// </summary>
            public override void EmitInitialization(CodeStatementCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options)
            {
            }

            /// <summary>
            /// Generate the epilog statements.
            /// </summary>
            public override void EmitFinalization(CodeStatementCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options)
            {
            }

            /// <summary>
            /// It produces a string representation.
            /// </summary>
            public override string ToString()
            {
                // A fixed label, because the placeholder has no expression of its own to print.
                return "(... the timeout block entity unit ...)";
            }

            /// <summary>
            /// Return the runtime expression.
            /// </summary>
            public override Expression GetStatements()
            {
                // The entity has no runtime expression of its own. Callers must not ask this
                // placeholder for one.
                throw new NotSupportedException();
            }
        }
    }

    /// <summary>
    /// Represents the transact barrier.
    /// </summary>
    public class TransactBarrier : ComputeNodeBase
    {
        private readonly DataUnit unit;
        private readonly Expression expr;

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        protected TransactBarrier(DataUnit unit, Expression expr)
        {
            this.unit = unit;
            this.expr = expr;
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public TransactBarrier(Expression expr)
        {
            this.unit = null;
            this.expr = expr;
        }

        /// <summary>
        /// It binds the expression to the unit.
        /// </summary>
        public override CodeGenerator Append(DataUnit u)
        {
            // Binding uses Derivative while registering in Prepend uses Gradient. Each produces a
            // new barrier, so this instance stays unbound.
            return new TransactBarrier(u, this.expr.Derivative(u));
        }

        /// <summary>
        /// It registers the expression in the unit.
        /// </summary>
        public override CodeGenerator Prepend(DataUnit u)
        {
            return new TransactBarrier(u, this.expr.Gradient(u));
        }

        /// <summary>
        /// The internal type.
        /// </summary>
        public override Marker ToDescriptor()
        {
            // Internal and checked types are taken straight from the inner expression, so a
            // barrier never adds type errors of its own.
            return this.expr.Simplify();
        }

        /// <summary>
        /// The checked type.
        /// </summary>
        public override Marker ToReference()
        {
            return this.expr.Normalize();
        }

        /// <summary>
        /// It translates the expression to Qualeto.
        /// </summary>
        /// <param name="context">The specified context variable.</param>
        public override string Translate(String context)
        {
            return this.expr.Describe(context);
        }

        /// <summary>
        /// Compile the corresponding code expression.
        /// </summary>
        public override ICodeGenerator CreateExpression(SimulationCodeTypes task)
        {
            return this.expr.CreateExpression(task);
        }

        /// <summary>
        /// Compile the corresponding code expression with the arguments.
        /// </summary>
        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes task, CodeExpression[] argExprs)
        {
            return this.expr.CreateIndexedExpression(task, argExprs);
        }

        /// <summary>
        /// Generate the type members.
        /// </summary>
        public override void EmitMember(CodeTypeMemberCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options)
        {
        }

        /// <summary>
        /// Generate the initialization statements.
        /// </summary>
        public override void EmitStatements(CodeStatementCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options)
        {
        }

        /// <summary>
        /// Generate the initialization statements.
        /// </summary>
        public override void EmitStatementsAt(CodeStatementCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options, int index)
        {
        }

        /// <summary>
        /// Generate the prolog statements.
        /// </summary>
        public override void EmitInitialization(CodeStatementCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options)
        {
        }

        /// <summary>
        /// Generate the epilog statements.
        /// </summary>
        public override void EmitFinalization(CodeStatementCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options)
        {
        }

        /// <summary>
        /// Return the runtime expression.
        /// </summary>
        public override Expression GetStatements()
        {
            // A null unit, or a unit that is not an initialization unit, gives the plain barrier.
            // The null test must come first, or IsInitUnit would be called on null.
            if (this.unit == null || !this.unit.IsInitUnit())
            {
                return new ModelExpressions.TransactBarrier(this.expr);
            }
            // For an initialization unit the expression is frozen with ConstantTerm and wrapped in
            // InitWrapper, so the barrier is built from a constant value.
            return new InitWrapper(new ModelExpressions.TransactBarrier(new ConstantTerm(this.expr)));
        }

        /// <summary>
        /// It produces a string representation.
        /// </summary>
        public override String ToString()
        {
            return "transactBarrier(" + this.expr + ")";
        }
    }

    /// <summary>
    /// Represents the expression of the TransactCounter count.
    /// </summary>
    public class TransactCounterCount : ComputeNodeBase
    {
        private readonly DataUnit unit;
        private readonly Expression expr;

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        protected TransactCounterCount(DataUnit unit, Expression expr)
        {
            this.unit = unit;
            this.expr = expr;
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public TransactCounterCount(Expression expr)
        {
            this.unit = null;
            this.expr = expr;
        }

        /// <summary>
        /// It binds the expression to the unit.
        /// </summary>
        public override CodeGenerator Append(DataUnit u)
        {
            // Binding ignores expr and binds an integer constant 0 to the unit, so the bound unit
            // starts with a zero count.
            return new IExpressionEmitter(new ConstantReturn(0)).Append(u);
        }

        /// <summary>
        /// It registers the expression in the unit.
        /// </summary>
        public override CodeGenerator Prepend(DataUnit u)
        {
            // Registration keeps this node type and carries the unit, which the emit methods and
            // the binding need.
            return new TransactCounterCount(u, this.expr.Gradient(u));
        }

        /// <summary>
        /// The internal type.
        /// </summary>
        public override Marker ToDescriptor()
        {
            // A generic argument means a counter entity, and the result is SizedNested. Anything
            // else gives Tertiary instead of an error.
            if (TypeMask.IsGeneric(this.expr.Simplify().Options()))
            {
                return new Marker(TypeMask.SizedNested);
            }
            return Marker.Tertiary;
        }

        /// <summary>
        /// The checked type.
        /// </summary>
        public override Marker ToReference()
        {
            // Strict counterpart of ToDescriptor. A non-generic argument throws instead of
            // returning Tertiary.
            if (TypeMask.IsGeneric(this.expr.Normalize().Options()))
            {
                return new Marker(TypeMask.SizedNested);
            }
            throw new InvalidTermException(this.expr, "Expected the TransactCounter entity");
        }

        /// <summary>
        /// It translates the expression to Qualeto.
        /// </summary>
        /// <param name="context">The specified context variable.</param>
        public override string Translate(String context)
        {
            // Doubled braces survive String.Format as single braces. {0} is the script for the
            // counter expression, bound to r.
            var format = "simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.TransactCounterCountDynamicsExpression (r);\n}})";
            return String.Format(format, this.expr.Describe(context));
        }

        /// <summary>
        /// Compile the corresponding code expression.
        /// </summary>
        public override ICodeGenerator CreateExpression(SimulationCodeTypes task)
        {
            // The binding reads only the unit; task and argExprs are not stored.
            return new TransactCounterCountBinding(this, task);
        }

        /// <summary>
        /// Compile the corresponding code expression with the arguments.
        /// </summary>
        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes task, CodeExpression[] argExprs)
        {
            return new TransactCounterCountBinding(this, task, argExprs);
        }

        /// <summary>
        /// Generate the type members.
        /// </summary>
        public override void EmitMember(CodeTypeMemberCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options)
        {
            // All five emit phases delegate to TransactCounterCountCodeBuilder with the same unit
            // and expression. Only the phase method differs.
            TransactCounterCountCodeBuilder.AddMemberDelegate(resultCollection, task, options, this.unit, this.expr);
        }

        /// <summary>
        /// Generate the initialization statements.
        /// </summary>
        public override void EmitStatements(CodeStatementCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options)
        {
            TransactCounterCountCodeBuilder.AddStatementDelegate(resultCollection, task, options, this.unit, this.expr);
        }

        /// <summary>
        /// Generate the initialization statements.
        /// </summary>
        public override void EmitStatementsAt(CodeStatementCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options, int index)
        {
            // The index is passed through to the builder unchanged.
            TransactCounterCountCodeBuilder.AddIndexedStatementDelegate(resultCollection, task, options, index, this.unit, this.expr);
        }

        /// <summary>
        /// Generate the prolog statements.
        /// </summary>
        public override void EmitInitialization(CodeStatementCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options)
        {
            TransactCounterCountCodeBuilder.AddStatementDelegateCore(resultCollection, task, options, this.unit, this.expr);
        }

        /// <summary>
        /// Generate the epilog statements.
        /// </summary>
        public override void EmitFinalization(CodeStatementCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options)
        {
            TransactCounterCountCodeBuilder.AddStatementDelegateWrapped(resultCollection, task, options, this.unit, this.expr);
        }

        /// <summary>
        /// Return the runtime expression.
        /// </summary>
        public override Expression GetStatements()
        {
            // The runtime dispatcher receives only the expression, so the unit plays no part at
            // run time.
            return new TransactCounterCountDispatcher(this.expr);
        }

        /// <summary>
        /// It produces a string representation.
        /// </summary>
        public override String ToString()
        {
            return "TransactCounter.count(" + this.expr + ")";
        }

        /// <summary>
        /// Represents the compiler.
        /// </summary>
        protected class TransactCounterCountBinding : IRoundOperator, ICodeGenerator
        {
            private readonly DataUnit unit;

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            public TransactCounterCountBinding(TransactCounterCount owner, SimulationCodeTypes task)
            {
                // The unit is null if the owner was never passed through Prepend.
                this.unit = owner.unit;
            }

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            public TransactCounterCountBinding(TransactCounterCount owner, SimulationCodeTypes task, CodeExpression[] argExprs)
            {
                this.unit = owner.unit;
            }

            /// <summary>
            /// Generate the source.
            /// </summary>
            public virtual CodeExpression Render5(SimulationCodeTypes task)
            {
                // Render5, RenderNegated and RenderAlt map to three different builder entry
                // points, and the same unit is passed to each.
                return TransactCounterCountCodeBuilder.GenerateDelayValue(task, this.unit);
            }

            /// <summary>
            /// Generate the source.
            /// </summary>
            public virtual CodeExpression RenderNegated(SimulationCodeTypes task)
            {
                return TransactCounterCountCodeBuilder.BuildExpressionCore(task, this.unit);
            }

            /// <summary>
            /// Generate the source.
            /// </summary>
            public virtual CodeExpression RenderAlt(SimulationCodeTypes task)
            {
                return TransactCounterCountCodeBuilder.BuildExpressionWrapped(task, this.unit);
            }
        }
    }

    /// <summary>
    /// Represents the expression of the TransactCounter rate.
    /// </summary>
    public class TransactCounterRate : ComputeNodeBase
    {
        private readonly DataUnit unit;
        private readonly Expression expr;

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        protected TransactCounterRate(DataUnit unit, Expression expr)
        {
            this.unit = unit;
            this.expr = expr;
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public TransactCounterRate(Expression expr)
        {
            this.unit = null;
            this.expr = expr;
        }

        /// <summary>
        /// It binds the expression to the unit.
        /// </summary>
        public override CodeGenerator Append(DataUnit u)
        {
            // Rate starts from the double 0d, while count and total start from the integer
            // constant 0, matching their numeric result types.
            return new IExpressionEmitter(new DoubleValueTerm(0d)).Append(u);
        }

        /// <summary>
        /// It registers the expression in the unit.
        /// </summary>
        public override CodeGenerator Prepend(DataUnit u)
        {
            return new TransactCounterRate(u, this.expr.Gradient(u));
        }

        /// <summary>
        /// The internal type.
        /// </summary>
        public override Marker ToDescriptor()
        {
            // A generic argument gives OptionalNested. Any other argument gives Tertiary instead
            // of throwing.
            if (TypeMask.IsGeneric(this.expr.Simplify().Options()))
            {
                return new Marker(TypeMask.OptionalNested);
            }
            return Marker.Tertiary;
        }

        /// <summary>
        /// The checked type.
        /// </summary>
        public override Marker ToReference()
        {
            // A non-generic argument throws here, whereas ToDescriptor only returns Tertiary for
            // it.
            if (TypeMask.IsGeneric(this.expr.Normalize().Options()))
            {
                return new Marker(TypeMask.OptionalNested);
            }
            throw new InvalidTermException(this.expr, "Expected the TransactCounter entity");
        }

        /// <summary>
        /// It translates the expression to Qualeto.
        /// </summary>
        /// <param name="context">The specified context variable.</param>
        public override string Translate(String context)
        {
            // Doubled braces survive String.Format as single braces. The rate function receives
            // the bound counter as r.
            var format = "simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.TransactCounterRateDynamicsExpression (r);\n}})";
            return String.Format(format, this.expr.Describe(context));
        }

        /// <summary>
        /// Compile the corresponding code expression.
        /// </summary>
        public override ICodeGenerator CreateExpression(SimulationCodeTypes task)
        {
            return new TransactCounterRateBinding(this, task);
        }

        /// <summary>
        /// Compile the corresponding code expression with the arguments.
        /// </summary>
        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes task, CodeExpression[] argExprs)
        {
            return new TransactCounterRateBinding(this, task, argExprs);
        }

        /// <summary>
        /// Generate the type members.
        /// </summary>
        public override void EmitMember(CodeTypeMemberCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options)
        {
            // All emit phases go through TransactCounterRateCodeBuilder with the same unit and
            // expression.
            TransactCounterRateCodeBuilder.AddMemberDelegate(resultCollection, task, options, this.unit, this.expr);
        }

        /// <summary>
        /// Generate the initialization statements.
        /// </summary>
        public override void EmitStatements(CodeStatementCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options)
        {
            TransactCounterRateCodeBuilder.AddStatementDelegate(resultCollection, task, options, this.unit, this.expr);
        }

        /// <summary>
        /// Generate the initialization statements.
        /// </summary>
        public override void EmitStatementsAt(CodeStatementCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options, int index)
        {
            TransactCounterRateCodeBuilder.AddIndexedStatementDelegate(resultCollection, task, options, index, this.unit, this.expr);
        }

        /// <summary>
        /// Generate the prolog statements.
        /// </summary>
        public override void EmitInitialization(CodeStatementCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options)
        {
            TransactCounterRateCodeBuilder.AddStatementDelegateCore(resultCollection, task, options, this.unit, this.expr);
        }

        /// <summary>
        /// Generate the epilog statements.
        /// </summary>
        public override void EmitFinalization(CodeStatementCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options)
        {
            TransactCounterRateCodeBuilder.AddStatementDelegateWrapped(resultCollection, task, options, this.unit, this.expr);
        }

        /// <summary>
        /// Return the runtime expression.
        /// </summary>
        public override Expression GetStatements()
        {
            return new TransactCounterRateDispatcher(this.expr);
        }

        /// <summary>
        /// It produces a string representation.
        /// </summary>
        public override String ToString()
        {
            return "TransactCounter.rate(" + this.expr + ")";
        }

        /// <summary>
        /// Represents the compiler.
        /// </summary>
        protected class TransactCounterRateBinding : IRoundOperator, ICodeGenerator
        {
            private readonly DataUnit unit;

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            public TransactCounterRateBinding(TransactCounterRate owner, SimulationCodeTypes task)
            {
                // Only the owner's unit is captured, and it may be null.
                this.unit = owner.unit;
            }

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            public TransactCounterRateBinding(TransactCounterRate owner, SimulationCodeTypes task, CodeExpression[] argExprs)
            {
                this.unit = owner.unit;
            }

            /// <summary>
            /// Generate the source.
            /// </summary>
            public virtual CodeExpression Render5(SimulationCodeTypes task)
            {
                return TransactCounterRateCodeBuilder.GenerateDelayValue(task, this.unit);
            }

            /// <summary>
            /// Generate the source.
            /// </summary>
            public virtual CodeExpression RenderNegated(SimulationCodeTypes task)
            {
                return TransactCounterRateCodeBuilder.BuildExpressionCore(task, this.unit);
            }

            /// <summary>
            /// Generate the source.
            /// </summary>
            public virtual CodeExpression RenderAlt(SimulationCodeTypes task)
            {
                return TransactCounterRateCodeBuilder.BuildExpressionWrapped(task, this.unit);
            }
        }
    }

    /// <summary>
    /// Represents the expression of the TransactCounter total count.
    /// </summary>
    public class TransactCounterTotal : ComputeNodeBase
    {
        private readonly DataUnit unit;
        private readonly Expression expr;

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        protected TransactCounterTotal(DataUnit unit, Expression expr)
        {
            this.unit = unit;
            this.expr = expr;
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public TransactCounterTotal(Expression expr)
        {
            this.unit = null;
            this.expr = expr;
        }

        /// <summary>
        /// It binds the expression to the unit.
        /// </summary>
        public override CodeGenerator Append(DataUnit u)
        {
            // Binding ignores expr and starts the unit from the integer constant 0, the same as
            // count.
            return new IExpressionEmitter(new ConstantReturn(0)).Append(u);
        }

        /// <summary>
        /// It registers the expression in the unit.
        /// </summary>
        public override CodeGenerator Prepend(DataUnit u)
        {
            return new TransactCounterTotal(u, this.expr.Gradient(u));
        }

        /// <summary>
        /// The internal type.
        /// </summary>
        public override Marker ToDescriptor()
        {
            // A generic argument gives SizedNested. Any other argument gives Tertiary.
            if (TypeMask.IsGeneric(this.expr.Simplify().Options()))
            {
                return new Marker(TypeMask.SizedNested);
            }
            return Marker.Tertiary;
        }

        /// <summary>
        /// The checked type.
        /// </summary>
        public override Marker ToReference()
        {
            // A non-generic argument throws here, whereas ToDescriptor only returns Tertiary for
            // it.
            if (TypeMask.IsGeneric(this.expr.Normalize().Options()))
            {
                return new Marker(TypeMask.SizedNested);
            }
            throw new InvalidTermException(this.expr, "Expected the TransactCounter entity");
        }

        /// <summary>
        /// It translates the expression to Qualeto.
        /// </summary>
        /// <param name="context">The specified context variable.</param>
        public override string Translate(String context)
        {
            // The script calls TransactCounterTotalCountDynamicsExpression; doubled braces are
            // Format escapes.
            var format = "simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.TransactCounterTotalCountDynamicsExpression (r);\n}})";
            return String.Format(format, this.expr.Describe(context));
        }

        /// <summary>
        /// Compile the corresponding code expression.
        /// </summary>
        public override ICodeGenerator CreateExpression(SimulationCodeTypes task)
        {
            return new TransactCounterTotalBinding(this, task);
        }

        /// <summary>
        /// Compile the corresponding code expression with the arguments.
        /// </summary>
        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes task, CodeExpression[] argExprs)
        {
            return new TransactCounterTotalBinding(this, task, argExprs);
        }

        /// <summary>
        /// Generate the type members.
        /// </summary>
        public override void EmitMember(CodeTypeMemberCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options)
        {
            // Emission for the total count uses DelegateCodeBuilder, not a counter-specific
            // builder, in every phase and in the binding.
            DelegateCodeBuilder.AddMemberDelegate(resultCollection, task, options, this.unit, this.expr);
        }

        /// <summary>
        /// Generate the initialization statements.
        /// </summary>
        public override void EmitStatements(CodeStatementCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options)
        {
            DelegateCodeBuilder.AddStatementDelegate(resultCollection, task, options, this.unit, this.expr);
        }

        /// <summary>
        /// Generate the initialization statements.
        /// </summary>
        public override void EmitStatementsAt(CodeStatementCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options, int index)
        {
            DelegateCodeBuilder.AddIndexedStatementDelegate(resultCollection, task, options, index, this.unit, this.expr);
        }

        /// <summary>
        /// Generate the prolog statements.
        /// </summary>
        public override void EmitInitialization(CodeStatementCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options)
        {
            DelegateCodeBuilder.AddStatementDelegateCore(resultCollection, task, options, this.unit, this.expr);
        }

        /// <summary>
        /// Generate the epilog statements.
        /// </summary>
        public override void EmitFinalization(CodeStatementCollection resultCollection, SimulationCodeTypes task, CodeGenOptions options)
        {
            DelegateCodeBuilder.AddStatementDelegateWrapped(resultCollection, task, options, this.unit, this.expr);
        }

        /// <summary>
        /// Return the runtime expression.
        /// </summary>
        public override Expression GetStatements()
        {
            return new TransactCounterTotalCountDispatcher(this.expr);
        }

        /// <summary>
        /// It produces a string representation.
        /// </summary>
        public override String ToString()
        {
            return "TransactCounter.totalCount(" + this.expr + ")";
        }

        /// <summary>
        /// Represents the compiler.
        /// </summary>
        protected class TransactCounterTotalBinding : IRoundOperator, ICodeGenerator
        {
            private readonly DataUnit unit;

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            public TransactCounterTotalBinding(TransactCounterTotal owner, SimulationCodeTypes task)
            {
                // Only the owner's unit is captured, and it may be null.
                this.unit = owner.unit;
            }

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            public TransactCounterTotalBinding(TransactCounterTotal owner, SimulationCodeTypes task, CodeExpression[] argExprs)
            {
                this.unit = owner.unit;
            }

            /// <summary>
            /// Generate the source.
            /// </summary>
            public virtual CodeExpression Render5(SimulationCodeTypes task)
            {
                return DelegateCodeBuilder.GenerateDelayValue(task, this.unit);
            }

            /// <summary>
            /// Generate the source.
            /// </summary>
            public virtual CodeExpression RenderNegated(SimulationCodeTypes task)
            {
                return DelegateCodeBuilder.BuildExpressionCore(task, this.unit);
            }

            /// <summary>
            /// Generate the source.
            /// </summary>
            public virtual CodeExpression RenderAlt(SimulationCodeTypes task)
            {
                return DelegateCodeBuilder.BuildExpressionWrapped(task, this.unit);
            }
        }
    }
}
