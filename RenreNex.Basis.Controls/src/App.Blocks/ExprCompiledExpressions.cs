/*
 * Defines graph nodes that turn parts of a simulation expression into generated code, mostly on
 * top of a shared compute-node base. A node is built unbound, with a null data unit. Append or
 * Prepend then returns a node bound to an owner unit: sub-expressions go through Derivative for
 * Append and Gradient for Prepend, and existing instances are not changed. ToDescriptor gives a
 * lenient type marker from simplified sub-expressions, while ToReference gives a strict one from
 * normalized sub-expressions and may throw. Translate builds script text, CreateExpression and
 * CreateIndexedExpression build CodeDOM generators, the Emit methods add fields and statements,
 * and GetStatements returns a runtime expression that is shaped differently when the bound unit is
 * an init unit.
 */
using System;
using System.CodeDom;
using System.Linq;

namespace App.Blocks
{
    using Core = global::Core;
    using ModelGraph = global::ModelGraph;
    using CacheHoldingMetrics;
    /// <summary>
    /// Refers to another data unit. Binding it to an owner adds the referenced unit, or its init
    /// unit, to the owner's inputs, and the value queries read through to the referenced unit's
    /// current value.
    /// </summary>
    public class ReferenceComputation : App.CodeGeneration.ComputeNodeBase
    {
        /// <summary>
        /// The referenced unit; every owner passed to Append or Prepend must share its scope and,
        /// when it has one, its layer.
        /// </summary>
        private readonly ModelGraph.DataUnit unit;
        /// <summary>
        /// Optional generator that takes over Append; it is null when the one-argument constructor
        /// is used.
        /// </summary>
        private readonly CodeDomAdapters.CodeGenerator replacement;

        public ReferenceComputation(ModelGraph.DataUnit unit)
        {
            this.unit = unit;
            replacement = null;
        }

        public ReferenceComputation(ModelGraph.DataUnit unit, CodeDomAdapters.CodeGenerator replacement)
        {
            this.unit = unit;
            this.replacement = replacement;
        }

        public override CodeDomAdapters.CodeGenerator Append(ModelGraph.DataUnit owner)
        {
            // Both Append and Prepend compare scopes by reference identity, so an owner from
            // another system of equations is rejected even if its scope is equal by value.
            if (!ReferenceEquals(owner.GetScope(), unit.GetScope()))
            {
                throw new System.ArgumentException("The system of equations must be the same");
            }
            // The layer check runs only when the referenced unit's context has a layer; when that
            // layer is null, an owner in any layer is accepted.
            if (unit.GetContext().GetLayer() != null && !unit.GetContext().GetLayer().Matches(owner.GetContext().GetLayer()))
            {
                throw new System.ArgumentException("The reference index is invalid");
            }
            // With a replacement, input tracking is delegated: the replacement's Prepend runs
            // against the owner and its result is returned, and this node adds no input itself.
            if (replacement != null)
            {
                return replacement.Prepend(owner);
            }
            // Without a replacement, the owner depends on the referenced unit's init unit. If that
            // is a different unit, a new reference aimed at it is returned, so later calls check
            // and describe the init unit; otherwise this same instance is reused.
            var result = unit.GetInitUnit();
            owner.GetInputs().Add(result);
            if (!ReferenceEquals(result, unit))
            {
                return new ReferenceComputation(result);
            }
            return this;
        }

        public override CodeDomAdapters.CodeGenerator Prepend(ModelGraph.DataUnit owner)
        {
            if (!ReferenceEquals(owner.GetScope(), unit.GetScope()))
            {
                throw new System.ArgumentException("The system of equations must be the same");
            }
            if (unit.GetContext().GetLayer() != null && !unit.GetContext().GetLayer().Matches(owner.GetContext().GetLayer()))
            {
                throw new System.ArgumentException("The reference index is invalid");
            }
            // Unlike Append, Prepend records the referenced unit itself rather than its init unit,
            // and always returns this instance.
            owner.GetInputs().Add(unit);
            return this;
        }

        /// <summary>
        /// Descriptor and reference both return the referenced unit's style, so a reference has no
        /// separate lenient and strict typing.
        /// </summary>
        public override ModelGraph.Marker ToDescriptor()
        {
            return unit.GetStyle();
        }

        public override ModelGraph.Marker ToReference()
        {
            return unit.GetStyle();
        }

        /// <summary>
        /// For example, with simulation text "sim" and a unit id of 7, this yields
        /// "sim.get_Map().eval().get_Item(7)".
        /// </summary>
        public override string Translate(string simulation)
        {
            return String.Format("{0}.get_Map().eval().get_Item({1})", simulation, unit.GetId());
        }

        /// <summary>
        /// Weight, depth and both expression factories forward to the referenced unit's value, so
        /// their results follow that value at the time of the call and not at construction.
        /// </summary>
        public override double? GetWeightOrNull()
        {
            return unit.GetValue().GetWeightOrNull();
        }

        public override int? GetDepthOrNull()
        {
            return unit.GetValue().GetDepthOrNull();
        }

        public override Core.ICodeGenerator CreateExpression(ModelGraph.SimulationCodeTypes types)
        {
            return unit.GetValue().CreateExpression(types);
        }

        public override Core.ICodeGenerator CreateIndexedExpression(ModelGraph.SimulationCodeTypes types, CodeExpression[] indices)
        {
            return unit.GetValue().CreateIndexedExpression(types, indices);
        }

        /// <summary>
        /// A reference adds no members or statements of its own; it only contributes a read of the
        /// referenced unit.
        /// </summary>
        public override void EmitMember(CodeTypeMemberCollection members, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
        {
        }

        public override void EmitStatements(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
        {
        }

        public override void EmitStatementsAt(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options, int index)
        {
        }

        public override void EmitInitialization(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
        {
        }

        public override void EmitFinalization(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
        {
        }

        /// <summary>
        /// The replacement appears in the text only when one is set, e.g. "reference (x)" versus
        /// "reference (x, r)".
        /// </summary>
        public override String ToString()
        {
            if (replacement == null)
            {
                return "reference (" + unit.Describe() + ")";
            }
            else
            {
                return "reference (" + unit.Describe() + ", " + replacement + ")";
            }
        }

        /// <summary>
        /// At runtime the reference becomes a map reference to the unit, whichever constructor
        /// built this node.
        /// </summary>
        public override CodeDomAdapters.Expression GetStatements()
        {
            return new global::Expressions.MapReference(unit);
        }
    }

    /// <summary>
    /// Wraps an expression as the result of a data unit. Only a node produced by Prepend has a
    /// parent path, and only that node emits fields and statements; unbound nodes and nodes
    /// produced by Append emit nothing.
    /// </summary>
    public class ResultComputation : App.CodeGeneration.ComputeNodeBase
    {
        private readonly ModelGraph.DataUnit unit;
        private readonly CodeDomAdapters.Expression expression;
        /// <summary>
        /// Path provider of the owner's parent; when it is null, every Emit method returns without
        /// adding code.
        /// </summary>
        private readonly global::CodeDomAdapters.IPathProvider parent;

        /// <summary>
        /// The protected constructor is used by Append and Prepend to build bound copies. The
        /// public one leaves unit and parent null.
        /// </summary>
        protected ResultComputation(ModelGraph.DataUnit unit, CodeDomAdapters.Expression expression, global::CodeDomAdapters.IPathProvider parent)
        {
            this.unit = unit;
            this.expression = expression;
            this.parent = parent;
        }

        public ResultComputation(CodeDomAdapters.Expression expression)
        {
            unit = null;
            this.expression = expression;
            parent = null;
        }

        public override CodeDomAdapters.CodeGenerator Append(ModelGraph.DataUnit owner)
        {
            // The derivative is taken with respect to the owner, and parent is left null, so the
            // node returned here emits no code.
            return new ResultComputation(owner, expression.Derivative(owner), null);
        }

        public override CodeDomAdapters.CodeGenerator Prepend(ModelGraph.DataUnit owner)
        {
            // Takes the gradient and looks up the owner context's parent, whose path later places
            // the field and its assignment.
            return new ResultComputation(owner, expression.Gradient(owner), global::Model.ParentLocator.FindParent(owner.GetContext()));
        }

        /// <summary>
        /// The lenient marker comes from the simplified expression and the strict one from the
        /// normalized expression, so the two can differ for the same node.
        /// </summary>
        public override ModelGraph.Marker ToDescriptor()
        {
            return expression.Simplify();
        }

        public override ModelGraph.Marker ToReference()
        {
            return expression.Normalize();
        }

        public override string Translate(string simulation)
        {
            return expression.Describe(simulation);
        }

        /// <summary>
        /// Weight and depth are the wrapped expression read as nullable numbers; this node adds no
        /// logic of its own.
        /// </summary>
        public override double? GetWeightOrNull()
        {
            return expression.AsNullableDouble();
        }

        public override int? GetDepthOrNull()
        {
            return expression.AsNullableInt32();
        }

        public override Core.ICodeGenerator CreateExpression(ModelGraph.SimulationCodeTypes types)
        {
            return expression.CreateExpression(types);
        }

        public override Core.ICodeGenerator CreateIndexedExpression(ModelGraph.SimulationCodeTypes types, CodeExpression[] indices)
        {
            return expression.CreateIndexedExpression(types, indices);
        }

        /// <summary>
        /// Declares a field for the bound unit under the parent's path.
        /// </summary>
        public override void EmitMember(CodeTypeMemberCollection members, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
        {
            if (parent != null)
            {
                App.CodeGeneration.MemberCodeBuilder.AddFieldDeclaration(members, types, options, unit, parent.GetPath());
            }
        }

        /// <summary>
        /// Assigns the expression into that field, using the same parent path as EmitMember, so the
        /// two must run against the same parent to match.
        /// </summary>
        public override void EmitStatements(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
        {
            if (parent != null)
            {
                App.CodeGeneration.MemberCodeBuilder.AddFieldAssignment(statements, types, options, unit, expression, parent.GetPath());
            }
        }

        /// <summary>
        /// The indexed form passes the caller's index instead of the parent path.
        /// </summary>
        public override void EmitStatementsAt(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options, int index)
        {
            if (parent != null)
            {
                App.CodeGeneration.MemberCodeBuilder.AddIndexedAssignment(statements, types, options, index, unit, expression);
            }
        }

        /// <summary>
        /// Initialization writes an assignment of the expression to the unit, and finalization
        /// writes the value out.
        /// </summary>
        public override void EmitInitialization(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
        {
            if (parent != null)
            {
                App.CodeGeneration.MemberCodeBuilder.AddAssignment(statements, types, options, unit, expression);
            }
        }

        public override void EmitFinalization(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
        {
            if (parent != null)
            {
                App.CodeGeneration.MemberCodeBuilder.AddValueWrite(statements, types, options, unit, expression);
            }
        }

        /// <summary>
        /// An unbound node, or one whose unit is not an init unit, returns a plain result block.
        /// For an init unit the expression is first wrapped as a constant term and the block is put
        /// inside an init wrapper.
        /// </summary>
        public override CodeDomAdapters.Expression GetStatements()
        {
            if (unit == null || !unit.IsInitUnit())
            {
                return new global::Expressions.ResultBlock(expression);
            }
            return new App.Facility.InitWrapper(new global::Expressions.ResultBlock(new App.Evaluation.ConstantTerm(expression)));
        }

        public override String ToString()
        {
            return "result(" + expression + ")";
        }
    }

    /// <summary>
    /// Returns a block's value through the simulation. Prepend keeps this node kind with the
    /// gradient of the block, but Append replaces it with a freshly bound expression builder.
    /// </summary>
    public class ReturnBlock : App.CodeGeneration.ComputeNodeBase
    {
        private readonly ModelGraph.DataUnit unit;
        private readonly CodeDomAdapters.Expression block;

        protected ReturnBlock(ModelGraph.DataUnit unit, CodeDomAdapters.Expression block)
        {
            this.unit = unit;
            this.block = block;
        }

        public ReturnBlock(CodeDomAdapters.Expression block)
        {
            unit = null;
            this.block = block;
        }

        public override CodeDomAdapters.CodeGenerator Append(ModelGraph.DataUnit owner)
        {
            // The block is dropped here, and the result is whatever a new expression builder
            // returns when bound to the owner.
            return new ExpressionBuilder().Append(owner);
        }

        public override CodeDomAdapters.CodeGenerator Prepend(ModelGraph.DataUnit owner)
        {
            // The bound copy records the owner, which GetStatements later checks for the init-unit
            // case.
            return new ReturnBlock(owner, block.Gradient(owner));
        }

        /// <summary>
        /// Accepts only a looped mask whose qualifier is full or optional, and maps it to
        /// TaggedOptional. Any other mask gives Undefined, e.g. a non-looped mask or a looped one
        /// with another qualifier.
        /// </summary>
        private ModelGraph.TypeMask InferMask(ModelGraph.TypeMask mask)
        {
            if (ModelGraph.TypeMask.IsLooped(mask))
            {
                if (ModelGraph.Qualifier.IsFull(mask.GetQualifier()) || ModelGraph.Qualifier.IsOptional(mask.GetQualifier()))
                {
                    return ModelGraph.TypeMask.TaggedOptional;
                }
            }
            return CodeDomAdapters.CounterDefaults.Undefined;
        }

        /// <summary>
        /// Accepts the same masks as InferMask, but throws an invalid-term error naming the block
        /// instead of returning Undefined.
        /// </summary>
        private ModelGraph.TypeMask CheckMask(ModelGraph.TypeMask mask)
        {
            if (ModelGraph.TypeMask.IsLooped(mask))
            {
                if (ModelGraph.Qualifier.IsFull(mask.GetQualifier()) || ModelGraph.Qualifier.IsOptional(mask.GetQualifier()))
                {
                    return ModelGraph.TypeMask.TaggedOptional;
                }
            }
            throw new CacheMetricExpressions.InvalidTermException(block, "Expected the facility entity");
        }

        /// <summary>
        /// The lenient descriptor uses the simplified block's options, while ToReference uses the
        /// normalized block's options and can throw.
        /// </summary>
        public override ModelGraph.Marker ToDescriptor()
        {
            return new ModelGraph.Marker(InferMask(block.Simplify().Options()));
        }

        public override ModelGraph.Marker ToReference()
        {
            return new ModelGraph.Marker(CheckMask(block.Normalize().Options()));
        }

        public override string Translate(string simulation)
        {
            // Produces script that binds the block's value to r and returns it through
            // ReturnBlock(r). The parameter is used only to describe the block; the Bind and
            // Return calls in the text name "simulation" literally.
            return "simulation.Bind(" + block.Describe(simulation) + ", function(r) {\n  return simulation.Return (TranslationOptionModule.ReturnBlock(r));\n})";
        }

        /// <summary>
        /// Both factories build the block's generator at once, inside the binding's constructor.
        /// </summary>
        public override Core.ICodeGenerator CreateExpression(ModelGraph.SimulationCodeTypes types)
        {
            return new ReturnBlock.ReturnBlockBinding(this, types);
        }

        public override Core.ICodeGenerator CreateIndexedExpression(ModelGraph.SimulationCodeTypes types, CodeExpression[] indices)
        {
            return new ReturnBlock.ReturnBlockBinding(this, types, indices);
        }

        public override void EmitMember(CodeTypeMemberCollection members, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
        {
        }

        public override void EmitStatements(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
        {
        }

        public override void EmitStatementsAt(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options, int index)
        {
        }

        public override void EmitInitialization(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
        {
        }

        public override void EmitFinalization(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
        {
        }

        /// <summary>
        /// For an init unit the block is dropped and an identity block is returned; otherwise the
        /// block is wrapped in a runtime return block.
        /// </summary>
        public override CodeDomAdapters.Expression GetStatements()
        {
            if (unit == null || !unit.IsInitUnit())
            {
                return new global::Expressions.ReturnBlock(block);
            }
            return new App.Facility.IdentityBlock();
        }

        public override String ToString()
        {
            return "Block.return(" + block + ")";
        }

        /// <summary>
        /// Holds the block's generator cast to IDivideOperator; a block whose generator lacks that
        /// interface fails with an InvalidCastException when the binding is built.
        /// </summary>
        protected class ReturnBlockBinding : CacheMetricExpressions.ISubtractOperator, Core.ICodeGenerator
        {
            private readonly CacheMetricExpressions.IDivideOperator operand;

            public ReturnBlockBinding(ReturnBlock outer, ModelGraph.SimulationCodeTypes types)
            {
                operand = (CacheMetricExpressions.IDivideOperator)outer.block.CreateExpression(types);
            }

            public ReturnBlockBinding(ReturnBlock outer, ModelGraph.SimulationCodeTypes types, CodeExpression[] indices)
            {
                operand = (CacheMetricExpressions.IDivideOperator)outer.block.CreateIndexedExpression(types, indices);
            }

            /// <summary>
            /// Renders the return call from the block operand captured at construction, using the
            /// types passed here.
            /// </summary>
            public virtual CodeExpression Render(ModelGraph.SimulationCodeTypes types)
            {
                return CacheHoldingMetrics.ReturnResourceGenerator.GenerateReturn(types, operand);
            }
        }
    }

    public class RootComputation : App.CodeGeneration.ExpressionBase
    {
        private readonly ModelGraph.DataUnit unit;
        private readonly ModelGraph.DataUnit root;
        private readonly bool expanded;

        public RootComputation(ModelGraph.DataUnit unit, ModelGraph.DataUnit root)
        {
            this.unit = unit;
            this.root = root;
            expanded = false;
        }

        private RootComputation(ModelGraph.DataUnit unit, ModelGraph.DataUnit root, bool expanded)
        {
            this.unit = unit;
            this.root = root;
            this.expanded = expanded;
        }

        public override CodeDomAdapters.CodeGenerator Append(ModelGraph.DataUnit owner)
        {
            throw new System.NotSupportedException("Yet not supported the root() operator");
        }

        public override CodeDomAdapters.CodeGenerator Prepend(ModelGraph.DataUnit owner)
        {
            throw new System.NotSupportedException("Yet not supported the root() operator");
        }

        public override ModelGraph.DynamicValue CreateHandle()
        {
            throw new System.NotSupportedException("Yet not supported the root() operator");
        }

        /// <summary>
        /// Gives the Tertiary marker without looking at unit or root.
        /// </summary>
        public override ModelGraph.Marker ToDescriptor()
        {
            return ModelGraph.Marker.Tertiary;
        }

        public override ModelGraph.Marker ToReference()
        {
            throw new System.NotSupportedException("Yet not supported the root() operator");
        }

        public override void EmitMember(CodeTypeMemberCollection members, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
        {
            throw new System.NotSupportedException("Yet not supported the root() operator");
        }

        public override void EmitStatements(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
        {
            throw new System.NotSupportedException("Yet not supported the root() operator");
        }

        public override void EmitStatementsAt(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options, int index)
        {
            throw new System.NotSupportedException("Yet not supported the root() operator");
        }

        public override void EmitInitialization(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
        {
            throw new System.NotSupportedException("Yet not supported the root() operator");
        }

        public override void EmitFinalization(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
        {
            throw new System.NotSupportedException("Yet not supported the root() operator");
        }

        public override CodeDomAdapters.Expression GetStatements()
        {
            throw new NotSupportedException();
        }

        public override String ToString()
        {
            return "(... root ...)";
        }
    }

    /// <summary>
    /// Runs a block over a generator. Both sub-expressions are transformed together on binding,
    /// typed together through qualifier tables, and emitted as one nested bind.
    /// </summary>
    public class RunBlock : App.CodeGeneration.ComputeNodeBase
    {
        private readonly ModelGraph.DataUnit unit;
        private readonly CodeDomAdapters.Expression generator;
        private readonly CodeDomAdapters.Expression block;

        protected RunBlock(ModelGraph.DataUnit unit, CodeDomAdapters.Expression generator, CodeDomAdapters.Expression block)
        {
            this.unit = unit;
            this.generator = generator;
            this.block = block;
        }

        public RunBlock(CodeDomAdapters.Expression generator, CodeDomAdapters.Expression block)
        {
            unit = null;
            this.generator = generator;
            this.block = block;
        }

        /// <summary>
        /// Append takes derivatives of both generator and block, and Prepend takes gradients of
        /// both; each result records the owner as its unit.
        /// </summary>
        public override CodeDomAdapters.CodeGenerator Append(ModelGraph.DataUnit owner)
        {
            return new RunBlock(owner, generator.Derivative(owner), block.Derivative(owner));
        }

        public override CodeDomAdapters.CodeGenerator Prepend(ModelGraph.DataUnit owner)
        {
            return new RunBlock(owner, generator.Gradient(owner), block.Gradient(owner));
        }

        /// <summary>
        /// The lenient qualifier table. When both the generator and the block are full or optional,
        /// the result is Keyed for all four of those pairs; any other pair gives Undefined.
        /// </summary>
        private ModelGraph.TypeMask InferMask(ModelGraph.Qualifier generatorQualifier, ModelGraph.Qualifier blockQualifier)
        {
            if (ModelGraph.Qualifier.IsFull(generatorQualifier))
            {
                if (ModelGraph.Qualifier.IsFull(blockQualifier))
                {
                    return ModelGraph.TypeMask.Keyed;
                }
                else if (ModelGraph.Qualifier.IsOptional(blockQualifier))
                {
                    return ModelGraph.TypeMask.Keyed;
                }
                else
                {
                    return CodeDomAdapters.CounterDefaults.Undefined;
                }
            }
            else if (ModelGraph.Qualifier.IsOptional(generatorQualifier))
            {
                if (ModelGraph.Qualifier.IsFull(blockQualifier))
                {
                    return ModelGraph.TypeMask.Keyed;
                }
                else if (ModelGraph.Qualifier.IsOptional(blockQualifier))
                {
                    return ModelGraph.TypeMask.Keyed;
                }
                else
                {
                    return CodeDomAdapters.CounterDefaults.Undefined;
                }
            }
            else
            {
                return CodeDomAdapters.CounterDefaults.Undefined;
            }
        }

        /// <summary>
        /// The strict form of the same table. A rejected generator qualifier is reported against
        /// the generator, and a rejected block qualifier against the block; the generator is
        /// checked first, so when both are wrong only the generator error is raised.
        /// </summary>
        private ModelGraph.TypeMask CheckMask(ModelGraph.Qualifier generatorQualifier, ModelGraph.Qualifier blockQualifier)
        {
            if (ModelGraph.Qualifier.IsFull(generatorQualifier))
            {
                if (ModelGraph.Qualifier.IsFull(blockQualifier))
                {
                    return ModelGraph.TypeMask.Keyed;
                }
                else if (ModelGraph.Qualifier.IsOptional(blockQualifier))
                {
                    return ModelGraph.TypeMask.Keyed;
                }
                else
                {
                    throw new CacheMetricExpressions.InvalidTermException(block, "Unknown type of transacts");
                }
            }
            else if (ModelGraph.Qualifier.IsOptional(generatorQualifier))
            {
                if (ModelGraph.Qualifier.IsFull(blockQualifier))
                {
                    return ModelGraph.TypeMask.Keyed;
                }
                else if (ModelGraph.Qualifier.IsOptional(blockQualifier))
                {
                    return ModelGraph.TypeMask.Keyed;
                }
                else
                {
                    throw new CacheMetricExpressions.InvalidTermException(block, "Unknown type of transacts");
                }
            }
            else
            {
                throw new CacheMetricExpressions.InvalidTermException(generator, "Unknown type of transacts");
            }
        }

        /// <summary>
        /// Qualifiers are compared only when the generator mask is typed and the block mask is
        /// aligned. For example, a typed generator with a full qualifier and an aligned block with
        /// an optional qualifier give Keyed, while an untyped generator gives Undefined.
        /// </summary>
        private ModelGraph.TypeMask InferMask(ModelGraph.TypeMask generatorMask, ModelGraph.TypeMask blockMask)
        {
            if (ModelGraph.TypeMask.IsTyped(generatorMask) && ModelGraph.TypeMask.IsAligned(blockMask))
            {
                return InferMask(generatorMask.GetQualifier(), blockMask.GetQualifier());
            }
            return CodeDomAdapters.CounterDefaults.Undefined;
        }

        /// <summary>
        /// The generator is checked before the block, so when both masks are wrong the generator
        /// error is the one reported.
        /// </summary>
        private ModelGraph.TypeMask CheckMask(ModelGraph.TypeMask generatorMask, ModelGraph.TypeMask blockMask)
        {
            if (ModelGraph.TypeMask.IsTyped(generatorMask))
            {
                if (ModelGraph.TypeMask.IsAligned(blockMask))
                {
                    return CheckMask(generatorMask.GetQualifier(), blockMask.GetQualifier());
                }
                else
                {
                    throw new CacheMetricExpressions.InvalidTermException(block, "Expected a block chain computation");
                }
            }
            else
            {
                throw new CacheMetricExpressions.InvalidTermException(generator, "Expected a generator block computation");
            }
        }

        /// <summary>
        /// Both sub-expressions are simplified for the descriptor and normalized for the reference,
        /// matching the InferMask and CheckMask pair that is called.
        /// </summary>
        public override ModelGraph.Marker ToDescriptor()
        {
            return new ModelGraph.Marker(InferMask(generator.Simplify().Options(), block.Simplify().Options()));
        }

        public override ModelGraph.Marker ToReference()
        {
            return new ModelGraph.Marker(CheckMask(generator.Normalize().Options(), block.Normalize().Options()));
        }

        /// <summary>
        /// Produces two nested binds, first the generator into g and then the block into b, and
        /// returns RunGeneratorBlock(g, b).
        /// </summary>
        public override string Translate(string simulation)
        {
            return "simulation.Bind(" + generator.Describe(simulation) + ", function(g) {\n  return simulation.Bind(" + block.Describe(simulation) + ", function(b) {\n    return simulation.Return (TranslationOptionModule.RunGeneratorBlock(g, b));\n  })\n})";
        }

        /// <summary>
        /// The binding casts the generator's code generator to IModuloOperator and the block's to
        /// ISubtractOperator. A ReturnBlock node's binding implements ISubtractOperator, so a
        /// return block is accepted as the block here.
        /// </summary>
        public override Core.ICodeGenerator CreateExpression(ModelGraph.SimulationCodeTypes types)
        {
            return new RunBlock.RunBlockBinding(this, types);
        }

        public override Core.ICodeGenerator CreateIndexedExpression(ModelGraph.SimulationCodeTypes types, CodeExpression[] indices)
        {
            return new RunBlock.RunBlockBinding(this, types, indices);
        }

        public override void EmitMember(CodeTypeMemberCollection members, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
        {
        }

        public override void EmitStatements(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
        {
        }

        public override void EmitStatementsAt(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options, int index)
        {
        }

        public override void EmitInitialization(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
        {
        }

        public override void EmitFinalization(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
        {
        }

        /// <summary>
        /// For an init unit, both sub-expressions are wrapped as constant terms and the run block
        /// is placed inside an init wrapper. Otherwise the run block is built from them directly.
        /// </summary>
        public override CodeDomAdapters.Expression GetStatements()
        {
            if (unit == null || !unit.IsInitUnit())
            {
                return new global::Expressions.RunBlock(generator, block);
            }
            return new App.Facility.InitWrapper(new global::Expressions.RunBlock(new App.Evaluation.ConstantTerm(generator), new App.Evaluation.ConstantTerm(block)));
        }

        public override String ToString()
        {
            return "Block.run (" + generator + ", " + block + ")";
        }

        /// <summary>
        /// Captures both operands when it is constructed, so a failed cast on either one surfaces
        /// when the binding is created, not when it is rendered.
        /// </summary>
        protected class RunBlockBinding : CacheMetricExpressions.IAddOperator, Core.ICodeGenerator
        {
            private readonly CacheMetricExpressions.IModuloOperator generatorOperand;
            private readonly CacheMetricExpressions.ISubtractOperator blockOperand;

            public RunBlockBinding(RunBlock outer, ModelGraph.SimulationCodeTypes types)
            {
                generatorOperand = (CacheMetricExpressions.IModuloOperator)outer.generator.CreateExpression(types);
                blockOperand = (CacheMetricExpressions.ISubtractOperator)outer.block.CreateExpression(types);
            }

            /// <summary>
            /// The same indices are passed to both the generator and the block.
            /// </summary>
            public RunBlockBinding(RunBlock outer, ModelGraph.SimulationCodeTypes types, CodeExpression[] indices)
            {
                generatorOperand = (CacheMetricExpressions.IModuloOperator)outer.generator.CreateIndexedExpression(types, indices);
                blockOperand = (CacheMetricExpressions.ISubtractOperator)outer.block.CreateIndexedExpression(types, indices);
            }

            /// <summary>
            /// Renders the run-in-start call from the generator and block operands, in that order.
            /// </summary>
            public virtual CodeExpression Render(ModelGraph.SimulationCodeTypes types)
            {
                return CacheHoldingMetrics.RunInStartTimeGenerator.GenerateRunInStart(types, generatorOperand, blockOperand);
            }
        }
    }

    /// <summary>
    /// Counts runs and has no sub-expressions. Binding just records the owner, and both markers are
    /// the fixed SizedNested mask.
    /// </summary>
    public class RunCount : App.CodeGeneration.ComputeNodeBase
    {
        private readonly ModelGraph.DataUnit unit;

        public RunCount()
        {
            unit = null;
        }

        private RunCount(ModelGraph.DataUnit unit)
        {
            this.unit = unit;
        }

        /// <summary>
        /// Append and Prepend behave the same: neither takes a derivative or gradient, since there
        /// is no operand to transform.
        /// </summary>
        public override CodeDomAdapters.CodeGenerator Append(ModelGraph.DataUnit owner)
        {
            return new RunCount(owner);
        }

        public override CodeDomAdapters.CodeGenerator Prepend(ModelGraph.DataUnit owner)
        {
            return new RunCount(owner);
        }

        /// <summary>
        /// Descriptor and reference are the same constant marker, so the strict check never throws
        /// for this node.
        /// </summary>
        public override ModelGraph.Marker ToDescriptor()
        {
            return new ModelGraph.Marker(ModelGraph.TypeMask.SizedNested);
        }

        public override ModelGraph.Marker ToReference()
        {
            return new ModelGraph.Marker(ModelGraph.TypeMask.SizedNested);
        }

        /// <summary>
        /// Produces a fixed script that ignores the simulation argument.
        /// </summary>
        public override string Translate(string simulation)
        {
            return "simulation.Return(TranslationOptionModule.RunCount())";
        }

        /// <summary>
        /// Both factories ignore the types and the indices, and pass the bound unit, which is null
        /// on an unbound node.
        /// </summary>
        public override Core.ICodeGenerator CreateExpression(ModelGraph.SimulationCodeTypes types)
        {
            return new RunCountBinding(unit);
        }

        public override Core.ICodeGenerator CreateIndexedExpression(ModelGraph.SimulationCodeTypes types, CodeExpression[] indices)
        {
            return new RunCountBinding(unit);
        }

        public override void EmitMember(CodeTypeMemberCollection members, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
        {
        }

        public override void EmitStatements(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
        {
        }

        public override void EmitStatementsAt(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options, int index)
        {
        }

        public override void EmitInitialization(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
        {
        }

        public override void EmitFinalization(CodeStatementCollection statements, ModelGraph.SimulationCodeTypes types, ModelGraph.CodeGenOptions options)
        {
        }

        public override String ToString()
        {
            return "runCount";
        }

        /// <summary>
        /// The runtime form is a run-count rewriter that does not depend on the bound unit, unlike
        /// the other nodes' init-unit handling.
        /// </summary>
        public override CodeDomAdapters.Expression GetStatements()
        {
            return new global::Expressions.RunCountRewriter();
        }

        /// <summary>
        /// Exposes the generated run-count expression in three forms that differ only in the
        /// conversion applied.
        /// </summary>
        protected class RunCountBinding : CacheMetricExpressions.IRoundOperator, Core.ICodeGenerator
        {
            private readonly ModelGraph.DataUnit unit;

            public RunCountBinding(ModelGraph.DataUnit owner)
            {
                unit = owner;
            }

            /// <summary>
            /// Wraps the generated count in a conversion to double.
            /// </summary>
            public virtual CodeExpression Render5(ModelGraph.SimulationCodeTypes types)
            {
                return global::Model.ConvertHelper.ToDouble(CacheHoldingMetrics.RunCountGenerator.GenerateRunCount(unit));
            }

            /// <summary>
            /// Returns the generated count expression with no conversion.
            /// </summary>
            public virtual CodeExpression RenderNegated(ModelGraph.SimulationCodeTypes types)
            {
                return CacheHoldingMetrics.RunCountGenerator.GenerateRunCount(unit);
            }

            /// <summary>
            /// Wraps the generated count in a conversion to boolean.
            /// </summary>
            public virtual CodeExpression RenderAlt(ModelGraph.SimulationCodeTypes types)
            {
                return global::Model.ConvertHelper.ToBoolean(CacheHoldingMetrics.RunCountGenerator.GenerateRunCount(unit));
            }
        }
    }
}
