/*
 * Translates the remaining operators: a range accumulator over two indexed sub-computations, a
 * reference-change signal, reference values and initial values, links to other computations in the
 * same system of equations, and result wrappers. It also holds a root operator that throws
 * NotSupportedException from most members. Each class fills the ComputationBase contract. Generate
 * and GenerateChained rebind to an EvalContext, the target and source entity methods infer or
 * check shapes, BuildBindScript emits simulation Bind text, CreateExpression yields a CodeDom
 * value expression, and ResolveBlock gives a block operand. RangeComputation, RefValueComputation
 * and ResultComputation forward code emission to StatementGenerator, ReferenceCodeGen and
 * ResultCodeGen. As a side effect of translation, RangeComputation and ReferenceComputation copy
 * the contexts they depend on into the unit's translation space.
 */
using System.CodeDom;
using System.Diagnostics;

using a;
using ExpressionSemantics;
using A;
using CodeExpressions;
using B;
using C;
using ExpressionTree;
using d;
using ExpressionCompilation;
using D;
using F;
using Translation;
using App.Expressions;
using App.Translation;
using Blocks;
using BlockComputations;
using RandomVariants;

namespace BlockComputations
{
    /// <summary>
    /// Represents an operator that converts the active range to the range accumulator.
    /// </summary>
    public class RangeComputation : ComputationBase
    {
        /// <summary>
        /// Groups the result context with the start and last contexts of the range; Generate
        /// replaces it with its resolved form, GenerateChained keeps it as it is.
        /// </summary>
        private ComputationDescriptor descriptor;
        /// <summary>
        /// Created once per node in the constructor and returned by both shape methods, converted
        /// with ToDynamic when the combined bound shape is dynamic.
        /// </summary>
        private ActionShape rangeShape;

        /// <summary>
        /// Create a new operator with descriptor of the arguments.
        /// </summary>
        public RangeComputation(ComputationDescriptor descriptor)
        {
            this.descriptor = descriptor;
            this.rangeShape = ComputationFactory.CreateRange();
        }

        public override ExpressionNode Generate(EvalContext unit)
        {
            // The new node keeps the resolved descriptor. The assertion requires the resolved
            // result context to be the very unit object being translated, compared by reference.
            ComputationDescriptor iDescr = descriptor.Resolve();

            // such a situation can never occur
            Trace.Assert(object.ReferenceEquals(unit, iDescr.GetResult()),
                "unit == idescr.Result");

            // translate the unit forward
            iDescr.GetResult().GetTranslation().CopyIntoSpace(iDescr.GetStart());
            // Copies the start and then the last context into the result context's translation
            // space before the new node is returned.
            iDescr.GetResult().GetTranslation().CopyIntoSpace(iDescr.GetLast());
            return new RangeComputation(iDescr);
        }

        public override ExpressionNode GenerateChained(EvalContext unit)
        {
            // such a situation can never occur
            Trace.Assert(object.ReferenceEquals(unit, descriptor.GetResult()),
                "unit == descr.Result");

            // Same copying as Generate, but on the unresolved descriptor, and the existing node is
            // returned rather than a new one.
            descriptor.GetResult().GetTranslation().CopyIntoSpace(descriptor.GetStart());
            descriptor.GetResult().GetTranslation().CopyIntoSpace(descriptor.GetLast());
            return this;
        }

        /// <summary>
        /// Rejects a result context whose scope has a reference index first. It then folds the
        /// start and last shapes into Int with Combine, and a result that stops being Int after
        /// either step gives ComputationNothing.Value. Only when both steps stay Int does IsDynamic
        /// decide between rangeShape and its dynamic form.
        /// </summary>
        private ActionShape InferShape(ActionShape start, ActionShape last)
        {
            ActionShape shape = ActionShape.Int;
            if (descriptor.GetResult().GetScope().GetReferenceIndex() != null)
            {
                return ComputationNothing.Value;
            }
            if (!ActionShape.IsInt(shape = shape.Combine(start)))
            {
                return ComputationNothing.Value;
            }
            if (!ActionShape.IsInt(shape = shape.Combine(last)))
            {
                return ComputationNothing.Value;
            }
            if (!ActionShape.IsDynamic(shape))
            {
                return rangeShape;
            }
            return rangeShape.ToDynamic();
        }

        /// <summary>
        /// Runs the same three tests as InferShape in the same order, but each failure throws
        /// FlowException at the context responsible: the result context for a nested scope, the
        /// start context for a non-integer start, and the last context for a non-integer last.
        /// </summary>
        private ActionShape CheckShape(ActionShape start, ActionShape last)
        {
            ActionShape shape = ActionShape.Int;
            if (descriptor.GetResult().GetScope().GetReferenceIndex() != null)
            {
                throw new FlowException(descriptor.GetResult(), "The range must be a top-level expression");
            }
            if (!ActionShape.IsInt(shape = shape.Combine(start)))
            {
                throw new FlowException(descriptor.GetStart(), "The start index must be an integer");
            }
            if (!ActionShape.IsInt(shape = shape.Combine(last)))
            {
                throw new FlowException(descriptor.GetLast(), "The last index must be an integer");
            }
            if (!ActionShape.IsDynamic(shape))
            {
                return rangeShape;
            }
            return rangeShape.ToDynamic();
        }

        public override TypeRef ResolveTargetEntity()
        {
            // Shapes come from the TypeRefs of the start and last contexts in the descriptor, not
            // from operands, since this operator holds none.
            TypeRef start = descriptor.GetStart().GetTypeRef();
            TypeRef last = descriptor.GetLast().GetTypeRef();
            return new TypeRef(InferShape(start.GetShape(), last.GetShape()));
        }

        public override TypeRef ResolveSourceEntity()
        {
            TypeRef start = descriptor.GetStart().GetTypeRef();
            TypeRef last = descriptor.GetLast().GetTypeRef();
            return new TypeRef(CheckShape(start.GetShape(), last.GetShape()));
        }

        public override string BuildBindScript(string udtRef)
        {
            // Reads both bounds from the map behind udtRef: {0} appears twice, so one udtRef
            // supplies both lookups, while {1} and {2} are the start and last indexes. The start
            // value is bound to a, the last to b, and FromRange(a, b) is wrapped in Return.
            return string.Format("simulation.Bind({0}.get_Map().eval().get_Item({1}), function(a) {{\n  return simulation.Bind({0}.get_Map().eval().get_Item({2}), function(b) {{\n    return simulation.Return(TranslationOptionModule.FromRange(a, b));\n  }});\n}})",
                udtRef, descriptor.GetStart().GetIndex(), descriptor.GetLast().GetIndex());
        }

        public override ValueExpression CreateExpression()
        {
            return new RangeExpression(this);
        }

        public override ValueExpression CreateExpression(CodeExpression[] args)
        {
            return new RangeExpression(this, args);
        }

        public override void EmitTypeMembers(CodeTypeMemberCollection members, GenOptions options)
        {
            // Each of the five emission hooks forwards to the matching StatementGenerator method
            // with the same descriptor; only EmitStatementsAt also passes splitIndex.
            StatementGenerator.AddMembers(members, options, descriptor);
        }

        public override void EmitStatements(CodeStatementCollection cmnds, GenOptions options)
        {
            StatementGenerator.EmitStatements(cmnds, options, descriptor);
        }

        public override void EmitStatementsAt(CodeStatementCollection cmnds, GenOptions options, int splitIndex)
        {
            StatementGenerator.EmitStatementsIndexed(cmnds, options, splitIndex, descriptor);
        }

        public override void EmitDeclarations(CodeStatementCollection cmnds, GenOptions options)
        {
            StatementGenerator.EmitPrologue(cmnds, options, descriptor);
        }

        public override void EmitPostStatements(CodeStatementCollection cmnds, GenOptions options)
        {
            StatementGenerator.EmitEpilogue(cmnds, options, descriptor);
        }

        public override Operand ResolveBlock()
        {
            // The block form is produced by the descriptor itself rather than by a block class
            // wrapped around operands.
            return descriptor.ToOperand();
        }

        public override string ToString()
        {
            return "(.. the range accumulator ..)";
        }

        #region Instance expression

        /// <summary>
        /// Keeps the computation's descriptor and the argument array; the parameterless constructor
        /// chains here with null, so such an expression never uses arguments.
        /// </summary>
        protected class RangeExpression : ExpressionSourceBase, ValueExpression
        {
            private ComputationDescriptor descriptor;
            private CodeExpression[] arguments;

            /// <summary>
            /// Create a new generator with the specified expression.
            /// </summary>
            public RangeExpression(RangeComputation computation) : this(computation, null)
            {
            }

            /// <summary>
            /// Create a new generator with the specified expression,
            /// such as function arguments.
            /// </summary>
            public RangeExpression(RangeComputation computation, CodeExpression[] args)
            {
                this.descriptor = computation.descriptor;
                this.arguments = args;
            }

            /// <summary>
            /// Whether the arguments are passed to the generator.
            /// </summary>
            private bool UsesArguments()
            {
                // True only when an argument array was given and the result context's scope has a
                // reference index; either condition alone falls back to the argument-free
                // overloads.
                return arguments != null && descriptor.GetResult().GetScope().GetReferenceIndex() != null;
            }

            /// <summary>
            /// For example, an expression created through CreateExpression(args) in a scope without
            /// a reference index still calls BuildExpression(descriptor) and ignores args.
            /// </summary>
            public virtual CodeExpression BuildDefaultExpression()
            {
                if (!UsesArguments())
                {
                    return StatementGenerator.BuildExpression(descriptor);
                }
                return StatementGenerator.BuildExpression(arguments, descriptor);
            }

            /// <summary>
            /// Passes the transactional flag through unchanged to whichever StatementGenerator
            /// overload UsesArguments selects.
            /// </summary>
            public virtual CodeExpression BuildExpressionWithFlag(bool transactional)
            {
                if (!UsesArguments())
                {
                    return StatementGenerator.BuildExpression(descriptor, transactional);
                }
                return StatementGenerator.BuildExpression(arguments, descriptor, transactional);
            }

            public virtual CodeExpression BuildAlternateExpression()
            {
                if (!UsesArguments())
                {
                    return StatementGenerator.BuildAlternateExpression(descriptor);
                }
                return StatementGenerator.BuildAlternateExpression(arguments, descriptor);
            }

            /// <summary>
            /// Combines both choices above: UsesArguments picks the overload, and the transactional
            /// flag is forwarded to StatementGenerator.BuildAlternateExpression.
            /// </summary>
            public virtual CodeExpression BuildAlternateExpressionWithFlag(bool transactional)
            {
                if (!UsesArguments())
                {
                    return StatementGenerator.BuildAlternateExpression(descriptor, transactional);
                }
                return StatementGenerator.BuildAlternateExpression(arguments, descriptor, transactional);
            }
        }

        #endregion Instance expression
    }

    /// <summary>
    /// Represents an operator that returns the signal
    /// triggered when the reference value changes.
    /// </summary>
    public class RefChangedComputation : ComputationBase
    {
        private EvalContext context;
        private Operand operand;

        protected RefChangedComputation(EvalContext context, Operand operand)
        {
            this.context = context;
            this.operand = operand;
        }

        /// <summary>
        /// Create a new operator with the argument.
        /// </summary>
        public RefChangedComputation(Operand operand)
        {
            this.context = null;
            this.operand = operand;
        }

        public override ExpressionNode Generate(EvalContext unit)
        {
            // Drops the operand and returns an EmptySignal copied into the unit; only
            // GenerateChained produces a RefChangedComputation that keeps the operand.
            return new EmptySignal().CopyIntoSpace(unit);
        }

        public override ExpressionNode GenerateChained(EvalContext unit)
        {
            return new RefChangedComputation(unit, operand.TranslateDirect(unit));
        }

        public override TypeRef ResolveTargetEntity()
        {
            // Only the outer reference shape is tested, so a reference of any element type gives
            // Signal; anything else gives TypeRef.Unknown rather than ComputationNothing.Value.
            if (ActionShape.IsReference(operand.BuildPureForm().GetShape()))
            {
                return new TypeRef(ActionShape.Signal);
            }
            return TypeRef.Unknown;
        }

        public override TypeRef ResolveSourceEntity()
        {
            // Same test in strict form; a non-reference operand throws CompilationError against
            // the operand.
            if (ActionShape.IsReference(operand.BuildStrictForm().GetShape()))
            {
                return new TypeRef(ActionShape.Signal);
            }
            throw new CompilationError(operand, "Expected the reference entity");
        }

        public override string BuildBindScript(string udtRef)
        {
            // Unlike the other scripts, the bound function returns
            // ReferenceComputationChangedDynamicsExpression(r) directly, without wrapping it in
            // simulation.Return.
            return string.Format("simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.ReferenceComputationChangedDynamicsExpression (r);\n}})",
                operand.Render(udtRef));
        }

        public override ValueExpression CreateExpression()
        {
            return new RefChangedExpression(this);
        }

        public override ValueExpression CreateExpression(CodeExpression[] args)
        {
            return new RefChangedExpression(this, args);
        }

        public override void EmitTypeMembers(CodeTypeMemberCollection members, GenOptions options)
        {
        }

        public override void EmitStatements(CodeStatementCollection cmnds, GenOptions options)
        {
        }

        public override void EmitStatementsAt(CodeStatementCollection cmnds, GenOptions options, int splitIndex)
        {
        }

        public override void EmitDeclarations(CodeStatementCollection cmnds, GenOptions options)
        {
        }

        public override void EmitPostStatements(CodeStatementCollection cmnds, GenOptions options)
        {
        }

        public override Operand ResolveBlock()
        {
            // The block form wraps the operand whatever the context; no constant lifting is
            // applied.
            return new RefChangedSelector(operand);
        }

        public override string ToString()
        {
            return string.Concat("Ref.changed(", operand?.ToString(), ")");
        }

        #region Instance expression

        /// <summary>
        /// The operand's runner is cast to ReferenceSourceBase and stored in the inherited Source,
        /// so a non-reference runner fails at construction.
        /// </summary>
        protected class RefChangedExpression : IEmptySignal, ValueExpression
        {
            /// <summary>
            /// Create a new generator with the specified expression.
            /// </summary>
            public RefChangedExpression(RefChangedComputation computation)
            {
                this.Source = (ReferenceSourceBase)computation.operand.CreateRunner();
            }

            /// <summary>
            /// Create a new generator with the specified expression,
            /// such as function arguments.
            /// </summary>
            public RefChangedExpression(RefChangedComputation computation, CodeExpression[] args)
            {
                this.Source = (ReferenceSourceBase)computation.operand.CreateRunnerWithArgs(args);
            }

            public virtual CodeExpression BuildChangedExpression()
            {
                return ReferenceGenerator.BuildChangedExpression(this.Source);
            }
        }

        #endregion Instance expression
    }

    /// <summary>
    /// Represents an operator that converts the reference
    /// to the reference value.
    /// </summary>
    public class RefValueComputation : ComputationBase
    {
        /// <summary>
        /// Protected so that RefInitialComputation, which reuses this class's shape logic and
        /// emission, can read and pass them on.
        /// </summary>
        protected EvalContext context;
        protected Operand operand;

        protected RefValueComputation(EvalContext context, Operand operand)
        {
            this.context = context;
            this.operand = operand;
        }

        /// <summary>
        /// Create a new operator with the argument.
        /// </summary>
        public RefValueComputation(Operand operand)
        {
            this.context = null;
            this.operand = operand;
        }

        public override ExpressionNode Generate(EvalContext unit)
        {
            // Generate yields a RefInitialComputation, not a RefValueComputation, so a node
            // translated this way prints as init(ref(...)) and scripts
            // ReferenceComputationInitialValue; GenerateChained keeps the value form.
            return new RefInitialComputation(unit, operand.Translate(unit));
        }

        public override ExpressionNode GenerateChained(EvalContext unit)
        {
            return new RefValueComputation(unit, operand.TranslateDirect(unit));
        }

        /// <summary>
        /// Maps the element type of a reference shape to the value shape, for example a reference
        /// to TimingStatsInt gives TimingStatsInt. Six element types are recognised, and any other
        /// element type or a non-reference shape gives ComputationNothing.Value.
        /// </summary>
        private ActionShape InferValueShape(ActionShape shape)
        {
            if (ActionShape.IsReference(shape))
            {
                // The cast assumes every shape that passes IsReference is a TypedReference;
                // another implementation would throw InvalidCastException here.
                ActionShape item = ((TypedReference)shape).GetElementType();
                if (ActionShape.IsInt(item))
                {
                    return ActionShape.Int;
                }
                if (ActionShape.IsDouble(item))
                {
                    return ActionShape.Double;
                }
                if (ActionShape.IsSamplingStatsInt(item))
                {
                    return ActionShape.SamplingStatsInt;
                }
                if (ActionShape.IsSamplingStatsDouble(item))
                {
                    return ActionShape.SamplingStatsDouble;
                }
                if (ActionShape.IsTimingStatsInt(item))
                {
                    return ActionShape.TimingStatsInt;
                }
                if (ActionShape.IsTimingStatsDouble(item))
                {
                    return ActionShape.TimingStatsDouble;
                }
                return ComputationNothing.Value;
            }
            return ComputationNothing.Value;
        }

        /// <summary>
        /// Strict mapping over the same six element types; both failure paths raise the same
        /// CompilationError, whose message lists the accepted reference types.
        /// </summary>
        private ActionShape CheckValueShape(ActionShape shape)
        {
            if (ActionShape.IsReference(shape))
            {
                ActionShape item = ((TypedReference)shape).GetElementType();
                if (ActionShape.IsInt(item))
                {
                    return ActionShape.Int;
                }
                if (ActionShape.IsDouble(item))
                {
                    return ActionShape.Double;
                }
                if (ActionShape.IsSamplingStatsInt(item))
                {
                    return ActionShape.SamplingStatsInt;
                }
                if (ActionShape.IsSamplingStatsDouble(item))
                {
                    return ActionShape.SamplingStatsDouble;
                }
                if (ActionShape.IsTimingStatsInt(item))
                {
                    return ActionShape.TimingStatsInt;
                }
                if (ActionShape.IsTimingStatsDouble(item))
                {
                    return ActionShape.TimingStatsDouble;
                }
                throw new CompilationError(operand, "Expected the reference entity of one of the following types: Ref<int>, Ref<float>, Ref<SamplingStats<int>>, Ref<SamplingStats<float>>, Ref<TimingStats<int>> or Ref<TimingStats<float>>");
            }
            throw new CompilationError(operand, "Expected the reference entity of one of the following types: Ref<int>, Ref<float>, Ref<SamplingStats<int>>, Ref<SamplingStats<float>>, Ref<TimingStats<int>> or Ref<TimingStats<float>>");
        }

        public override TypeRef ResolveTargetEntity()
        {
            return new TypeRef(InferValueShape(operand.BuildPureForm().GetShape()));
        }

        public override TypeRef ResolveSourceEntity()
        {
            return new TypeRef(CheckValueShape(operand.BuildStrictForm().GetShape()));
        }

        /// <summary>
        /// Turns the same six element shapes into CodeDom type references, with the double shapes
        /// mapped to double. It reads the pure form each time it is called, and any other shape
        /// throws InvalidOperationException.
        /// </summary>
        private CodeTypeReference GetValueTypeReference()
        {
            ActionShape shape = operand.BuildPureForm().GetShape();
            if (ActionShape.IsReference(shape))
            {
                ActionShape item = ((TypedReference)shape).GetElementType();
                if (ActionShape.IsInt(item))
                {
                    return new CodeTypeReference(typeof(int));
                }
                if (ActionShape.IsDouble(item))
                {
                    return new CodeTypeReference(typeof(double));
                }
                if (ActionShape.IsSamplingStatsInt(item))
                {
                    return new CodeTypeReference(typeof(Simulation.Qualeto.SamplingStats<int>));
                }
                if (ActionShape.IsSamplingStatsDouble(item))
                {
                    return new CodeTypeReference(typeof(Simulation.Qualeto.SamplingStats<double>));
                }
                if (ActionShape.IsTimingStatsInt(item))
                {
                    return new CodeTypeReference(typeof(Simulation.Qualeto.TimingStats<int>));
                }
                if (ActionShape.IsTimingStatsDouble(item))
                {
                    return new CodeTypeReference(typeof(Simulation.Qualeto.TimingStats<double>));
                }
                throw new System.InvalidOperationException();
            }
            throw new System.InvalidOperationException();
        }

        public override string BuildBindScript(string udtRef)
        {
            return string.Format("simulation.Bind({0}, function(r) {{\n  return TranslationOptionModule.ReferenceComputationValueDynamicsExpression (r);\n}})",
                operand.Render(udtRef));
        }

        public override ValueExpression CreateExpression()
        {
            return new RefValueExpression(this);
        }

        public override ValueExpression CreateExpression(CodeExpression[] args)
        {
            return new RefValueExpression(this, args);
        }

        public override void EmitTypeMembers(CodeTypeMemberCollection members, GenOptions options)
        {
            // Each emission hook recomputes GetValueTypeReference and passes it with context and
            // operand to ReferenceCodeGen, so emitting for an operand outside the six accepted
            // types throws InvalidOperationException here.
            ReferenceCodeGen.AddMembers(members, options, context, operand, GetValueTypeReference());
        }

        public override void EmitStatements(CodeStatementCollection cmnds, GenOptions options)
        {
            ReferenceCodeGen.EmitStatements(cmnds, options, context, operand, GetValueTypeReference());
        }

        public override void EmitStatementsAt(CodeStatementCollection cmnds, GenOptions options, int splitIndex)
        {
            ReferenceCodeGen.EmitStatementsIndexed(cmnds, options, splitIndex, context, operand, GetValueTypeReference());
        }

        public override void EmitDeclarations(CodeStatementCollection cmnds, GenOptions options)
        {
            ReferenceCodeGen.EmitPrologue(cmnds, options, context, operand, GetValueTypeReference());
        }

        public override void EmitPostStatements(CodeStatementCollection cmnds, GenOptions options)
        {
            ReferenceCodeGen.EmitEpilogue(cmnds, options, context, operand, GetValueTypeReference());
        }

        public override Operand ResolveBlock()
        {
            // Wraps the operand in RefFunction regardless of context; the initial-value subclass
            // overrides this to add ComputationLift.
            return new RefFunction(operand);
        }

        public override string ToString()
        {
            return string.Concat("ref(", operand?.ToString(), ")");
        }

        #region Instance expression

        /// <summary>
        /// Holds only the computation's context; both constructors store it the same way, and each
        /// builder hands it to the matching ReferenceCodeGen method.
        /// </summary>
        protected class RefValueExpression : ArgumentExpression, ValueExpression, ReferenceSourceTotal, ExpressionSourceSampler, CodeBuilderStatsBase, ExpressionSourceTyped
        {
            private global::ExpressionSemantics.EvalContext Context;
            /// <summary>
            /// Create a new generator with the specified expression.
            /// </summary>
            public RefValueExpression(RefValueComputation computation)
            {
                this.Context = computation.context;
            }

            /// <summary>
            /// Create a new generator with the specified expression,
            /// such as function arguments.
            /// </summary>
            public RefValueExpression(RefValueComputation computation, CodeExpression[] args)
            {
                this.Context = computation.context;
            }

            public virtual CodeExpression BuildValueExpression()
            {
                return ReferenceCodeGen.BuildValueExpression(this.Context);
            }

            public virtual CodeExpression BuildAssignExpression()
            {
                return ReferenceCodeGen.BuildAssignExpression(this.Context);
            }

            public virtual CodeExpression BuildSampleExpression()
            {
                return ReferenceCodeGen.BuildSampleExpression(this.Context);
            }

            public virtual CodeExpression BuildStatsExpression()
            {
                return ReferenceCodeGen.BuildStatsExpression(this.Context);
            }

            public virtual CodeExpression BuildCountExpression()
            {
                return ReferenceCodeGen.BuildCountExpression(this.Context);
            }

            public virtual CodeExpression BuildAverageExpression()
            {
                return ReferenceCodeGen.BuildAverageExpression(this.Context);
            }

            public virtual CodeExpression BuildTotalExpression()
            {
                return ReferenceCodeGen.BuildTotalExpression(this.Context);
            }
        }

        #endregion Instance expression
    }

    /// <summary>
    /// Represents a reference to another computation in the system of equations.
    /// </summary>
    public class ReferenceComputation : ComputationBase
    {
        /// <summary>
        /// The context of the referenced computation in the same system of equations; inner is an
        /// optional node that Generate delegates to instead of resolving the context.
        /// </summary>
        private EvalContext context;
        private ExpressionNode inner;

        public ReferenceComputation(EvalContext context)
        {
            this.context = context;
            this.inner = null;
        }

        public ReferenceComputation(EvalContext context, ExpressionNode inner)
        {
            this.context = context;
            this.inner = inner;
        }

        public override ExpressionNode Generate(EvalContext unit)
        {
            // The system check compares the two systems by reference, so an equal but distinct
            // system object is rejected too.
            if (!object.ReferenceEquals(unit.GetSystem(), context.GetSystem()))
            {
                throw new System.ArgumentException("The system of equations must be the same");
            }
            // The index check runs only when the referenced scope has a reference index, which
            // must be compatible with the unit's; a referenced computation without one is accepted
            // from any scope.
            if (context.GetScope().GetReferenceIndex() != null &&
                !context.GetScope().GetReferenceIndex().IsCompatibleWith(unit.GetScope().GetReferenceIndex()))
            {
                throw new System.ArgumentException("The reference index is invalid");
            }
            // With an inner node, the unit goes to that node's GenerateChained and no context is
            // copied here.
            if (inner != null)
            {
                return inner.GenerateChained(unit);
            }
            // Resolves the referenced context and copies it into the unit's translation space; a
            // new node is returned only when resolution produced a different context object,
            // otherwise this node is reused.
            EvalContext resolved = context.Resolve();
            unit.GetTranslation().CopyIntoSpace(resolved);
            if (!object.ReferenceEquals(resolved, context))
            {
                return new ReferenceComputation(resolved);
            }
            return this;
        }

        public override ExpressionNode GenerateChained(EvalContext unit)
        {
            if (!object.ReferenceEquals(unit.GetSystem(), context.GetSystem()))
            {
                throw new System.ArgumentException("The system of equations must be the same");
            }
            if (context.GetScope().GetReferenceIndex() != null &&
                !context.GetScope().GetReferenceIndex().IsCompatibleWith(unit.GetScope().GetReferenceIndex()))
            {
                throw new System.ArgumentException("The reference index is invalid");
            }
            // Performs the same checks as Generate but copies the unresolved context and returns
            // this node, ignoring any inner node.
            unit.GetTranslation().CopyIntoSpace(context);
            return this;
        }

        public override TypeRef ResolveTargetEntity()
        {
            // Both modes return the referenced context's TypeRef, so this class adds no shape
            // checking of its own.
            return context.GetTypeRef();
        }

        public override TypeRef ResolveSourceEntity()
        {
            return context.GetTypeRef();
        }

        public override string BuildBindScript(string udtRef)
        {
            // Yields a map lookup at the referenced context's index, without any Bind; for
            // example, index 3 produces udtRef followed by get_Map().eval().get_Item(3).
            return string.Format("{0}.get_Map().eval().get_Item({1})", udtRef, context.GetIndex());
        }

        public override double? GetDoubleConstant()
        {
            // Constant folding reads through to the referenced computation, so a reference to a
            // constant computation reports that constant.
            return context.GetComputation().GetDoubleConstant();
        }

        public override int? GetIntConstant()
        {
            return context.GetComputation().GetIntConstant();
        }

        public override ValueExpression CreateExpression()
        {
            // Returns the referenced computation's own runner rather than an expression object of
            // its own.
            return context.GetComputation().CreateRunner();
        }

        public override ValueExpression CreateExpression(CodeExpression[] args)
        {
            return context.GetComputation().CreateRunnerWithArgs(args);
        }

        public override void EmitTypeMembers(CodeTypeMemberCollection members, GenOptions options)
        {
        }

        public override void EmitStatements(CodeStatementCollection cmnds, GenOptions options)
        {
        }

        public override void EmitStatementsAt(CodeStatementCollection cmnds, GenOptions options, int splitIndex)
        {
        }

        public override void EmitDeclarations(CodeStatementCollection cmnds, GenOptions options)
        {
        }

        public override void EmitPostStatements(CodeStatementCollection cmnds, GenOptions options)
        {
        }

        public override string ToString()
        {
            if (inner == null)
            {
                return string.Concat("reference (", context.GetName(), ")");
            }
            return string.Concat(new string[] { "reference (", context.GetName(), ", ", inner?.ToString(), ")" });
        }

        public override Operand ResolveBlock()
        {
            // The block form wraps the referenced context, not the inner node.
            return new ExpressionWrapper(context);
        }
    }

    /// <summary>
    /// Represents an operator that returns the result of the computation.
    /// </summary>
    public class ResultComputation : ComputationBase
    {
        private EvalContext context;
        private Operand operand;
        /// <summary>
        /// Null after the public constructor and after Generate; only GenerateChained builds one
        /// from the unit's scope, and every emission hook emits nothing while it is null.
        /// </summary>
        private Accumulator accumulator;

        protected ResultComputation(EvalContext context, Operand operand, Accumulator accumulator)
        {
            this.context = context;
            this.operand = operand;
            this.accumulator = accumulator;
        }

        public ResultComputation(Operand operand)
        {
            this.context = null;
            this.operand = operand;
            this.accumulator = null;
        }

        public override ExpressionNode Generate(EvalContext unit)
        {
            // Generate translates the operand and leaves the accumulator null, so only a chained
            // result node emits code.
            return new ResultComputation(unit, operand.Translate(unit), null);
        }

        public override ExpressionNode GenerateChained(EvalContext unit)
        {
            return new ResultComputation(unit, operand.TranslateDirect(unit), AccumulatorFactory.Create(unit.GetScope()));
        }

        public override TypeRef ResolveTargetEntity()
        {
            // Type, constants, script and runners all come straight from the operand, so result(x)
            // resolves to the same shape as x.
            return operand.BuildPureForm();
        }

        public override TypeRef ResolveSourceEntity()
        {
            return operand.BuildStrictForm();
        }

        public override string BuildBindScript(string udtRef)
        {
            return operand.Render(udtRef);
        }

        public override double? GetDoubleConstant()
        {
            return operand.GetDoubleConstant();
        }

        public override int? GetIntConstant()
        {
            return operand.GetIntConstant();
        }

        public override ValueExpression CreateExpression()
        {
            return operand.CreateRunner();
        }

        public override ValueExpression CreateExpression(CodeExpression[] args)
        {
            return operand.CreateRunnerWithArgs(args);
        }

        public override void EmitTypeMembers(CodeTypeMemberCollection members, GenOptions options)
        {
            if (accumulator != null)
            {
                // Only member and statement emission receive the accumulator's description; the
                // indexed, prologue and epilogue hooks pass context and operand alone.
                ResultCodeGen.AddMembers(members, options, context, accumulator.Describe());
            }
        }

        public override void EmitStatements(CodeStatementCollection cmnds, GenOptions options)
        {
            if (accumulator != null)
            {
                ResultCodeGen.EmitStatements(cmnds, options, context, operand, accumulator.Describe());
            }
        }

        public override void EmitStatementsAt(CodeStatementCollection cmnds, GenOptions options, int splitIndex)
        {
            if (accumulator != null)
            {
                ResultCodeGen.EmitStatementsIndexed(cmnds, options, splitIndex, context, operand);
            }
        }

        public override void EmitDeclarations(CodeStatementCollection cmnds, GenOptions options)
        {
            if (accumulator != null)
            {
                ResultCodeGen.EmitPrologue(cmnds, options, context, operand);
            }
        }

        public override void EmitPostStatements(CodeStatementCollection cmnds, GenOptions options)
        {
            if (accumulator != null)
            {
                ResultCodeGen.EmitEpilogue(cmnds, options, context, operand);
            }
        }

        public override Operand ResolveBlock()
        {
            // A constant context wraps the operand in ConstantPlan and the ResultBlock in
            // ComputationLift; otherwise ResultBlock gets the operand as it is.
            if (context == null || !context.IsConstant())
            {
                return new ResultBlock(operand);
            }
            return new ComputationLift(new ResultBlock(new ConstantPlan(operand)));
        }

        public override string ToString()
        {
            return string.Concat("result(", operand?.ToString(), ")");
        }
    }

    /// <summary>
    /// Represents the root() operator, which is not supported yet.
    /// </summary>
    public class RootComputation : BlockTranslatorBase
    {
        private EvalContext first;
        private EvalContext second;
        private bool inner;

        public RootComputation(EvalContext first, EvalContext second)
        {
            this.first = first;
            this.second = second;
            this.inner = false;
        }

        public override ExpressionNode Generate(EvalContext unit)
        {
            // Every member of this class throws NotSupportedException except ResolveTargetEntity,
            // which returns TypeRef.Unknown, and ToString.
            throw new System.NotSupportedException("Yet not supported the root() operator");
        }

        public override ExpressionNode GenerateChained(EvalContext unit)
        {
            throw new System.NotSupportedException("Yet not supported the root() operator");
        }

        public override ExpressionInfo DescribeExpression()
        {
            throw new System.NotSupportedException("Yet not supported the root() operator");
        }

        public override TypeRef ResolveTargetEntity()
        {
            return TypeRef.Unknown;
        }

        public override TypeRef ResolveSourceEntity()
        {
            throw new System.NotSupportedException("Yet not supported the root() operator");
        }

        public override void EmitTypeMembers(CodeTypeMemberCollection members, GenOptions options)
        {
            throw new System.NotSupportedException("Yet not supported the root() operator");
        }

        public override void EmitStatements(CodeStatementCollection cmnds, GenOptions options)
        {
            throw new System.NotSupportedException("Yet not supported the root() operator");
        }

        public override void EmitStatementsAt(CodeStatementCollection cmnds, GenOptions options, int splitIndex)
        {
            throw new System.NotSupportedException("Yet not supported the root() operator");
        }

        public override void EmitDeclarations(CodeStatementCollection cmnds, GenOptions options)
        {
            throw new System.NotSupportedException("Yet not supported the root() operator");
        }

        public override void EmitPostStatements(CodeStatementCollection cmnds, GenOptions options)
        {
            throw new System.NotSupportedException("Yet not supported the root() operator");
        }

        public override string ToString()
        {
            return "(... root ...)";
        }

        public override Operand ResolveBlock()
        {
            throw new System.NotSupportedException();
        }
    }
}

namespace RandomVariants
{
    /// <summary>
    /// Represents an operator that returns the initial value of the reference.
    /// </summary>
    public class RefInitialComputation : RefValueComputation
    {
        /// <summary>
        /// Inherits shape resolution, CodeDom emission and expressions from RefValueComputation,
        /// and overrides only translation, the script, the block form and ToString.
        /// </summary>
        public RefInitialComputation(EvalContext context, Operand operand) : base(context, operand)
        {
        }

        public RefInitialComputation(Operand operand) : base(operand)
        {
        }

        public override ExpressionNode Generate(EvalContext unit)
        {
            // Both Generate and GenerateChained keep this class, so once created through
            // RefValueComputation.Generate the node stays an initial-value operator.
            return new RefInitialComputation(unit, operand.Translate(unit));
        }

        public override ExpressionNode GenerateChained(EvalContext unit)
        {
            return new RefInitialComputation(unit, operand.TranslateDirect(unit));
        }

        public override string BuildBindScript(string udtRef)
        {
            // Binds the reference to r and returns ReferenceComputationInitialValue(r) wrapped in
            // Return, unlike the value form, which returns its dynamics expression without Return.
            return string.Format("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.ReferenceComputationInitialValue (r));\n}})",
                operand.Render(udtRef));
        }

        public override Operand ResolveBlock()
        {
            // The block form is always lifted with ComputationLift around RefFunction, whatever
            // the context, whereas the value form returns a plain RefFunction.
            return new ComputationLift(new RefFunction(operand));
        }

        public override string ToString()
        {
            // A null operand prints as "init(ref())".
            return string.Concat("init(ref(", operand?.ToString(), "))");
        }
    }
}
