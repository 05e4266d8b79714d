/*
 * Builds the expression nodes for a pipe: one PipeAccumulator stands for a whole ComputationBlock
 * and one PipeItemAccumulator for each of its items. When a node is bound through Append or
 * Prepend, it adds a dependency edge: an item after the first takes the previous item as an input,
 * and the block's result unit takes the last item, so the items form a chain that ends in the
 * result. Type checks intersect the item masks, and script translation reads item values from the
 * target's map by id. All CodeDom emission is handed to PipeEmitter and its PipeItemEmitter,
 * together with the block and, for items, the item index. TRACE is defined so that the
 * Trace.Assert checks on the bound unit are compiled in.
 */
#define TRACE

namespace App.Blocks
{
    using System.CodeDom;
    using System.Diagnostics;

    using App.CodeGeneration;
    using CacheHoldingMetrics;
    using CacheMetricExpressions;
    using CodeDomAdapters;
    using global::Core;
    using global::ModelGraph;
    using global::Model;
    using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

    /// <summary>
    /// The accumulator of the pipe computation items.
    /// </summary>
    public class PipeAccumulator : ComputeNodeBase
    {
        /// <summary>
        /// The block shared by this accumulator and its items; its Result unit and its indexed
        /// arguments are the units the dependency edges are drawn between.
        /// </summary>
        private readonly ComputationBlock descr;

        /// <summary>
        /// Initializes a new instance of the <see cref="PipeAccumulator"/> class.
        /// </summary>
        /// <param name="descr">The computation block.</param>
        public PipeAccumulator(ComputationBlock descr)
        {
            this.descr = descr;
        }

        /// <summary>
        /// Returns an accumulator over a copy of the computation block.
        /// </summary>
        /// <param name="unit">The result unit.</param>
        public override CodeGenerator Append(DataUnit unit)
        {
            // Append works on the root returned by GetOrCreateRoot rather than on descr itself,
            // and all the edges and the returned node refer to that root.
            ComputationBlock idescr = descr.GetOrCreateRoot();
            // The caller must bind the accumulator to the block's own result unit; reference
            // equality is required, so an equal but distinct unit fails the assertion.
            Trace.Assert(ReferenceEquals(unit, idescr.Result()), "unit == idescr.Result");
            // With zero items, no edge is added and the result unit gets no input from the pipe.
            if (idescr.Count() > 0)
            {
                // Only the last item is linked: for three items, the result takes item 2, and the
                // item nodes link item 2 to item 1 and item 1 to item 0.
                idescr.Result().GetInputs().Add(idescr.GetArgument(idescr.Count() - 1));
            }
            // A new accumulator is returned so that it refers to the root block, unlike Prepend,
            // which keeps this instance.
            return new PipeAccumulator(idescr);
        }

        /// <summary>
        /// Links the last item as an input of the result unit.
        /// </summary>
        /// <param name="unit">The result unit.</param>
        public override CodeGenerator Prepend(DataUnit unit)
        {
            // Same precondition as Append, but checked against descr directly and not against its
            // root.
            Trace.Assert(ReferenceEquals(unit, descr.Result()), "unit == descr.Result");
            if (descr.Count() > 0)
            {
                descr.Result().GetInputs().Add(descr.GetArgument(descr.Count() - 1));
            }
            // Prepend mutates the result unit's inputs and returns the same accumulator, because
            // the block it refers to is unchanged.
            return this;
        }

        /// <summary>
        /// Gets a descriptor of the expression.
        /// </summary>
        public override Marker ToDescriptor()
        {
            return DefineType();
        }

        /// <summary>
        /// Defines the type of the expression.
        /// </summary>
        public override Marker ToReference()
        {
            return DefineType();
        }

        /// <summary>
        /// ToDescriptor and ToReference share this computation, so the whole-pipe node never throws
        /// on a bad item type; item-level checks live in PipeItemAccumulator.
        /// </summary>
        private Marker DefineType()
        {
            // Starts from the widest mask the pipe accepts; with zero items the loop is skipped
            // and this starting mask is the one that gets classified below.
            TypeMask mask = TypeMask.OptionalNested;
            for (int i = 0; i < descr.Count(); i++)
            {
                // Each item's style options narrow the mask, so a single item outside the accepted
                // set takes the result out of the optional range.
                mask = mask.Intersect(descr.GetArgument(i).GetStyle().Options());
            }
            // An optional mask is promoted to a rooted one, keeping the nested flag: nested maps
            // to RootedNested, anything else to Rooted. A non-optional mask is returned as it is.
            if (TypeMask.IsOptional(mask))
            {
                mask = TypeMask.IsNested(mask) ? TypeMask.RootedNested : TypeMask.Rooted;
            }
            return new Marker(mask);
        }

        /// <summary>
        /// Returns the script of the pipe over its items, read from the model's map.
        /// </summary>
        public override string Translate(string target)
        {
            // One script fragment per item, in item order.
            string[] items = new string[descr.Count()];
            for (int i = 0; i < items.Length; i++)
            {
                // Reads each item's value from the target's map by the item unit's id; for a
                // target "m" and an item id 3 this yields "m.get_Map().eval().get_Item(3)".
                items[i] = string.Format("{0}.get_Map().eval().get_Item({1})", target, descr.GetArgument(i).GetId());
            }
            // Items are joined with ", " into one array, so two items give "Pipe([a, b])" and zero
            // items give "Pipe([])".
            return "simulation.Return(TranslationOptionModule.Pipe([" + string.Join(", ", items) + "]))";
        }

        /// <summary>
        /// Creates the code generator of the accumulator.
        /// </summary>
        public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
        {
            return new PipeAccumulatorBinding(this, types);
        }

        /// <summary>
        /// Creates the code generator of the accumulator with the specified arguments.
        /// </summary>
        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args)
        {
            return new PipeAccumulatorBinding(this, types, args);
        }

        /// <summary>
        /// Adds the class members.
        /// </summary>
        public override void EmitMember(CodeTypeMemberCollection classBody, SimulationCodeTypes types, CodeGenOptions options)
        {
            // Every emit method passes the block only; PipeEmitter decides which variables the
            // pipe needs, and EmitStatementsAt forwards its index unchanged.
            PipeEmitter.AddVariableMembers(classBody, types, options, descr);
        }

        /// <summary>
        /// Adds the statements.
        /// </summary>
        public override void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
        {
            PipeEmitter.AddVariableStatements(statements, types, options, descr);
        }

        /// <summary>
        /// Adds the statements at the specified position.
        /// </summary>
        public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int index)
        {
            PipeEmitter.AddIndexedVariableStatements(statements, types, options, index, descr);
        }

        /// <summary>
        /// Adds the initialization statements.
        /// </summary>
        public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
        {
            PipeEmitter.AddVariableInitStatements(statements, types, options, descr);
        }

        /// <summary>
        /// Adds the finalization statements.
        /// </summary>
        public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
        {
            PipeEmitter.AddVariableUpdateStatements(statements, types, options, descr);
        }

        /// <summary>
        /// Returns the expression of the computation block.
        /// </summary>
        public override Expression GetStatements()
        {
            // Returns the whole block as one array flow, whereas each item node returns just its
            // own expression.
            return descr.ToArrayFlow();
        }

        /// <summary>
        /// Returns a string representing the accumulator.
        /// </summary>
        public override string ToString()
        {
            return "(.. the pipe accumulator ..)";
        }

        /// <summary>
        /// Generates the code of the pipe accumulator.
        /// </summary>
        protected class PipeAccumulatorBinding : ItemBindingBase, IRoundOperator, ICodeGenerator
        {
            /// <summary>
            /// The accumulator whose block the emitted expressions refer to.
            /// </summary>
            private readonly PipeAccumulator owner;
            /// <summary>
            /// Null when created by CreateExpression; a non-null array is still ignored unless
            /// HasArgs holds.
            /// </summary>
            private readonly CodeExpression[] args;

            public PipeAccumulatorBinding(PipeAccumulator owner, SimulationCodeTypes types) : this(owner, types, null)
            {
            }

            public PipeAccumulatorBinding(PipeAccumulator owner, SimulationCodeTypes types, CodeExpression[] args)
            {
                this.owner = owner;
                this.args = args;
            }

            /// <summary>
            /// The indexed forms are used only when arguments were supplied and the result unit's
            /// context has a layer; otherwise every method falls back to the plain form, even if
            /// arguments exist.
            /// </summary>
            private bool HasArgs
            {
                get { return args != null && owner.descr.Result().GetContext().GetLayer() != null; }
            }

            /// <summary>
            /// The members below all follow the same pattern: the plain PipeEmitter call when
            /// HasArgs is false, and its Indexed counterpart with args otherwise.
            /// </summary>
            public virtual CodeExpression Render5(SimulationCodeTypes types)
            {
                if (! HasArgs)
                {
                    return PipeEmitter.CreateVariableExpression(types, owner.descr);
                }
                return PipeEmitter.CreateIndexedVariableExpression(types, args, owner.descr);
            }

            public virtual CodeExpression RenderNegated(SimulationCodeTypes types)
            {
                if (! HasArgs)
                {
                    return PipeEmitter.CreateWrappedVariableExpression(types, owner.descr);
                }
                return PipeEmitter.CreateWrappedIndexedVariableExpression(types, args, owner.descr);
            }

            public virtual CodeExpression RenderAlt(SimulationCodeTypes types)
            {
                if (! HasArgs)
                {
                    return PipeEmitter.CreateSecondaryVariableExpression(types, owner.descr);
                }
                return PipeEmitter.CreateSecondaryIndexedVariableExpression(types, args, owner.descr);
            }

            /// <summary>
            /// Uses the raw variants of the pipe variable; PipeItemBinding has no counterpart to
            /// this member.
            /// </summary>
            public virtual CodeExpression GetCountExpression(SimulationCodeTypes types)
            {
                if (! HasArgs)
                {
                    return PipeEmitter.CreateRawVariableExpression(types, owner.descr);
                }
                return PipeEmitter.CreateRawIndexedVariableExpression(types, args, owner.descr);
            }

            /// <summary>
            /// The flag is passed through unchanged to choose which kind of variable expression
            /// PipeEmitter builds.
            /// </summary>
            public virtual CodeExpression GetOptionalExpression(SimulationCodeTypes types, bool flag)
            {
                if (! HasArgs)
                {
                    return PipeEmitter.CreateVariableExpressionOfKind(types, owner.descr, flag);
                }
                return PipeEmitter.CreateIndexedVariableExpressionOfKind(types, args, owner.descr, flag);
            }
        }

        /// <summary>
        /// The accumulator of a single pipe computation item.
        /// </summary>
        public class PipeItemAccumulator : ComputeNodeBase
        {
            /// <summary>
            /// The same block that the whole-pipe accumulator uses; items address their units
            /// through it by index.
            /// </summary>
            private readonly ComputationBlock descr;
            /// <summary>
            /// Zero-based position of this item in the block; it chooses both the bound unit and
            /// the previous item that the edge comes from.
            /// </summary>
            private readonly int index;
            /// <summary>
            /// The item's own expression, rebuilt by Derivative or Gradient each time the node is
            /// bound.
            /// </summary>
            private readonly Expression item;

            /// <summary>
            /// Initializes a new instance of the <see cref="PipeItemAccumulator"/> class.
            /// </summary>
            /// <param name="descr">The computation block.</param>
            /// <param name="index">The item index.</param>
            /// <param name="item">The item expression.</param>
            public PipeItemAccumulator(ComputationBlock descr, int index, Expression item)
            {
                this.descr = descr;
                this.index = index;
                this.item = item;
            }

            public override CodeGenerator Append(DataUnit unit)
            {
                // As in the outer Append, the root block is used for the assertion, the edge and
                // the new node.
                ComputationBlock idescr = descr.GetOrCreateRoot();
                // The caller must bind this node to exactly the block argument at its own index.
                Trace.Assert(ReferenceEquals(unit, idescr.GetArgument(index)), "unit == idescr.GetItem (i)");
                // Item 0 has no predecessor; for index 2, argument 2 gets argument 1 as an input.
                if (index > 0)
                {
                    idescr.GetArgument(index).GetInputs().Add(idescr.GetArgument(index - 1));
                }
                // Returns a new node over the root with the item transformed by Derivative, while
                // Prepend below uses Gradient and keeps the original block.
                return new PipeItemAccumulator(idescr, index, item.Derivative(unit));
            }

            public override CodeGenerator Prepend(DataUnit unit)
            {
                Trace.Assert(ReferenceEquals(unit, descr.GetArgument(index)), "unit == descr.GetItem (i)");
                if (index > 0)
                {
                    descr.GetArgument(index).GetInputs().Add(descr.GetArgument(index - 1));
                }
                return new PipeItemAccumulator(descr, index, item.Gradient(unit));
            }

            /// <summary>
            /// Lenient check used for descriptors: an item outside the accepted range yields
            /// Unknown instead of failing.
            /// </summary>
            private TypeMask CombineType(TypeMask itemMask)
            {
                TypeMask mask = TypeMask.OptionalNested.Intersect(itemMask);
                if (!TypeMask.IsOptional(mask))
                {
                    return CounterDefaults.Unknown;
                }
                return mask;
            }

            /// <summary>
            /// Strict counterpart used by ToReference: the same intersection, but a non-optional
            /// result throws InvalidTermException naming the item.
            /// </summary>
            private TypeMask CheckType(TypeMask itemMask)
            {
                TypeMask mask = TypeMask.OptionalNested.Intersect(itemMask);
                if (!TypeMask.IsOptional(mask))
                {
                    throw new InvalidTermException(item);
                }
                return mask;
            }

            public override Marker ToDescriptor()
            {
                return new Marker(CombineType(item.Simplify().Options()));
            }

            public override Marker ToReference()
            {
                return new Marker(CheckType(item.Normalize().Options()));
            }

            /// <summary>
            /// An item translates to its own expression's script; the map lookup by id is built
            /// only by the outer accumulator.
            /// </summary>
            public override string Translate(string target)
            {
                return item.Describe(target);
            }

            public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
            {
                return new PipeItemBinding(this, types);
            }

            public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args)
            {
                return new PipeItemBinding(this, types, args);
            }

            /// <summary>
            /// Members depend only on the block and index, so the item expression is not passed
            /// here, unlike the statement emitters below.
            /// </summary>
            public override void EmitMember(CodeTypeMemberCollection classBody, SimulationCodeTypes types, CodeGenOptions options)
            {
                PipeEmitter.PipeItemEmitter.AddArrayMembers(classBody, types, options, descr, index);
            }

            public override void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
            {
                PipeEmitter.PipeItemEmitter.AddArrayStatements(statements, types, options, descr, index, item);
            }

            public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int position)
            {
                // The position parameter is the insertion index in the statement collection and is
                // distinct from the item index.
                PipeEmitter.PipeItemEmitter.AddIndexedArrayStatements(statements, types, options, position, descr, index, item);
            }

            public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
            {
                PipeEmitter.PipeItemEmitter.AddArrayInitStatements(statements, types, options, descr, index, item);
            }

            public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
            {
                PipeEmitter.PipeItemEmitter.AddArrayUpdateStatements(statements, types, options, descr, index, item);
            }

            /// <summary>
            /// Returns the raw item expression, so callers see each item on its own rather than the
            /// block's array flow.
            /// </summary>
            public override Expression GetStatements()
            {
                return item;
            }

            public override string ToString()
            {
                return item.ToString();
            }

            /// <summary>
            /// Generates the code of the pipe item.
            /// </summary>
            protected class PipeItemBinding : IRoundOperator, ICodeGenerator
            {
                /// <summary>
                /// The item node whose block and index select the array element the generated code
                /// reads.
                /// </summary>
                private readonly PipeItemAccumulator owner;
                private readonly CodeExpression[] args;

                public PipeItemBinding(PipeItemAccumulator owner, SimulationCodeTypes types) : this(owner, types, null)
                {
                }

                public PipeItemBinding(PipeItemAccumulator owner, SimulationCodeTypes types, CodeExpression[] args)
                {
                    this.owner = owner;
                    this.args = args;
                }

                /// <summary>
                /// Checks the layer of the block's result unit, not of the item unit, so all items
                /// of one block agree on whether the indexed forms are used.
                /// </summary>
                private bool HasArgs
                {
                    get { return args != null && owner.descr.Result().GetContext().GetLayer() != null; }
                }

                /// <summary>
                /// Each render method selects an element of the pipe array by the owner's index, in
                /// the plain form or, when HasArgs holds, the indexed form with args.
                /// </summary>
                public virtual CodeExpression Render5(SimulationCodeTypes types)
                {
                    if (! HasArgs)
                    {
                        return PipeEmitter.PipeItemEmitter.CreateArrayElementExpression(types, owner.descr, owner.index);
                    }
                    return PipeEmitter.PipeItemEmitter.CreateIndexedArrayElementExpression(types, args, owner.descr, owner.index);
                }

                public virtual CodeExpression RenderNegated(SimulationCodeTypes types)
                {
                    if (! HasArgs)
                    {
                        return PipeEmitter.PipeItemEmitter.CreateWrappedArrayElementExpression(types, owner.descr, owner.index);
                    }
                    return PipeEmitter.PipeItemEmitter.CreateWrappedIndexedArrayElementExpression(types, args, owner.descr, owner.index);
                }

                public virtual CodeExpression RenderAlt(SimulationCodeTypes types)
                {
                    if (! HasArgs)
                    {
                        return PipeEmitter.PipeItemEmitter.CreateSecondaryArrayElementExpression(types, owner.descr, owner.index);
                    }
                    return PipeEmitter.PipeItemEmitter.CreateSecondaryIndexedArrayElementExpression(types, args, owner.descr, owner.index);
                }
            }
        }
    }
}
