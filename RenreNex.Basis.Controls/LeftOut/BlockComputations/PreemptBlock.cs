/*
 * Models a preempt block as a node of the expression tree, built from a facility operand,
 * priority-mode and removal-mode operands, and an optional transfer block chain with a transact
 * name. GenerateChained rebuilds the node with every operand translated in a given context and
 * keeps that context, which ResolveBlock later checks to choose between the queueing PreemptBlock
 * and an IdentityBlock. ResolveTargetEntity and ResolveSourceEntity check the same operand shapes,
 * the first quietly and the second by throwing CompilationError. BuildBindScript and
 * PreemptCodeBuilder render the block as script text or as a CodeDom call. A null
 * TransferBlockExpression selects the no-transfer path in every method.
 */
namespace BlockComputations
{
    using a;
    using ExpressionSemantics;
    using A;
    using CodeExpressions;
    using C;
    using ExpressionTree;
    using d;
    using ExpressionCompilation;
    using D;
    using Translation;
    using CD = System.CodeDom;

    /// <summary>
    /// Represents a block that can preempt a transact waiting for or holding the facility corresponding to this block.
    /// </summary>
    public class PreemptBlock: ComputationBase
    {
        #region Constructors

        /// <summary>
        /// This is an internal constructor.
        /// </summary>
        protected PreemptBlock(EvalContext owner,
                               Operand facilityExpression,
                               Operand priorityMode,
                               Operand removalMode,
                               Operand transferExpression, string transferModeExpression)
        {
            // The stored context is what ResolveBlock tests to decide whether to return a real
            // queueing block.
            this.PreemptOwner = owner;
            this.FacilityExpression = facilityExpression;
            this.PriorityModeExpression = priorityMode;
            this.RemovalModeExpression = removalMode;
            // The transfer chain and transact name travel as a pair; when the chain is null, every
            // method takes the no-transfer path and the name is ignored.
            this.TransferBlockExpression = transferExpression;
            this.TransferTransactName = transferModeExpression;
        }

        /// <summary>
        /// This is an internal constructor.
        /// </summary>
        protected PreemptBlock(EvalContext owner,
                               Operand facilityExpression,
                               Operand priorityMode,
                               Operand removalMode)
        {
            this.PreemptOwner = owner;
            this.FacilityExpression = facilityExpression;
            this.PriorityModeExpression = priorityMode;
            this.RemovalModeExpression = removalMode;
            // Both transfer fields are null here, so later calls to ResolveSourceEntity,
            // BuildBindScript, ResolveBlock and ToString use their three-operand forms.
            this.TransferBlockExpression = null;
            this.TransferTransactName = null;
        }

        /// <summary>
        /// Initializes a new expression.
        /// </summary>
        public PreemptBlock(Operand facilityExpression,
                            Operand priorityMode,
                            Operand removalMode,
                            Operand transferExpression, string transferModeExpression)
        {
            // A public constructor leaves the owner null, so ResolveBlock on an untranslated node
            // always yields the queueing PreemptBlock.
            this.PreemptOwner = null;
            this.FacilityExpression = facilityExpression;
            this.PriorityModeExpression = priorityMode;
            this.RemovalModeExpression = removalMode;
            this.TransferBlockExpression = transferExpression;
            this.TransferTransactName = transferModeExpression;
        }

        /// <summary>
        /// Initializes a new expression.
        /// </summary>
        public PreemptBlock(Operand facilityExpression,
                            Operand priorityMode,
                            Operand removalMode)
        {
            this.PreemptOwner = null;
            this.FacilityExpression = facilityExpression;
            this.PriorityModeExpression = priorityMode;
            this.RemovalModeExpression = removalMode;
            this.TransferBlockExpression = null;
            this.TransferTransactName = null;
        }

        #endregion Constructors

        /// <summary>
        /// Generates the expression in the specified context.
        /// </summary>
        public override ExpressionNode Generate(EvalContext context)
        {
            // The block's own operands play no part here; generation is handed to a fresh
            // ForwardBuilder with the same context.
            return new ForwardBuilder().Generate(context);
        }

        /// <summary>
        /// Propagating the compilation environment.
        /// </summary>
        public override ExpressionNode GenerateChained(EvalContext context)
        {
            // Choosing the constructor by the null check keeps TransferBlockExpression null in the
            // translated copy and avoids translating a missing operand.
            if (TransferBlockExpression == null)
            {
                return new PreemptBlock(context,
                                        FacilityExpression.TranslateDirect(context),
                                        PriorityModeExpression.TranslateDirect(context),
                                        RemovalModeExpression.TranslateDirect(context));
            }
            else
            {
                // The transact name is a plain string, so it is passed on as it is while the four
                // operands are translated.
                return new PreemptBlock(context,
                                        FacilityExpression.TranslateDirect(context),
                                        PriorityModeExpression.TranslateDirect(context),
                                        RemovalModeExpression.TranslateDirect(context),
                                        TransferBlockExpression.TranslateDirect(context),
                                        TransferTransactName);
            }
        }

        /// <summary>
        /// Checks the argument shapes without reporting errors.
        /// </summary>
        private ActionShape CheckShape(ActionShape facilityShape,
                                       ActionShape priorityModeShape,
                                       ActionShape removalModeShape,
                                       ActionShape transferShape)
        {
            // Because && binds tighter than ||, the facility fails when it is not an entity, or
            // when its process kind is neither a facility nor a resource; a resource entity
            // therefore passes.
            if (!ActionShape.IsEntity(facilityShape) ||
                !ProcessKind.IsFacility(facilityShape.GetProcessKind()) && !ProcessKind.IsResource(facilityShape.GetProcessKind()))
            {
                // A failed check yields ComputationNothing.Shape rather than an exception, so
                // ResolveTargetEntity can report a non-block type without stopping compilation.
                return ComputationNothing.Shape;
            }
            if (!ActionShape.IsScalar(priorityModeShape))
            {
                return ComputationNothing.Shape;
            }
            if (!ActionShape.IsScalar(removalModeShape))
            {
                return ComputationNothing.Shape;
            }
            // A null transferShape means the block has no transfer chain and skips this check; a
            // non-null shape must be a block chain.
            if (transferShape != null && !ActionShape.IsBlockChain(transferShape))
            {
                return ComputationNothing.Shape;
            }
            // BlockShape is returned only once all operands have passed.
            return ActionShape.BlockShape;
        }

        /// <summary>
        /// Checks the argument shapes and reports an error for the first invalid argument.
        /// </summary>
        private ActionShape RequireShape(ActionShape facilityShape,
                                         ActionShape priorityModeShape,
                                         ActionShape removalModeShape,
                                         ActionShape transferShape)
        {
            // The checks match CheckShape and run in the same order, so the error raised names the
            // first bad operand in the order facility, priority mode, removal mode, transfer
            // chain.
            if (!ActionShape.IsEntity(facilityShape) ||
                !ProcessKind.IsFacility(facilityShape.GetProcessKind()) && !ProcessKind.IsResource(facilityShape.GetProcessKind()))
            {
                // Each error is tied to the operand that failed, so the reported location points
                // at that argument.
                throw new CompilationError(FacilityExpression, "Expected the facility entity");
            }
            if (!ActionShape.IsScalar(priorityModeShape))
            {
                throw new CompilationError(PriorityModeExpression, "Expected the priorityMode parameter to be a boolean expression");
            }
            if (!ActionShape.IsScalar(removalModeShape))
            {
                throw new CompilationError(RemovalModeExpression, "Expected the removalMode parameter to be a boolean expression");
            }
            if (transferShape != null && !ActionShape.IsBlockChain(transferShape))
            {
                // This can only be reached when a transfer chain exists, so
                // TransferBlockExpression is non-null whenever it is named in the error.
                throw new CompilationError(TransferBlockExpression, "Expected the block chain expression to transfer transacts");
            }
            return ActionShape.BlockShape;
        }

        /// <summary>
        /// Analyze the output type of simulation expression.
        /// </summary>
        public override TypeRef ResolveTargetEntity()
        {
            // ResultKind is used here, unlike RequireKind in ResolveSourceEntity, so this path
            // pairs with the check that does not throw.
            if (TransferBlockExpression == null)
            {
                // Passing null as the transfer shape tells CheckShape there is no transfer chain
                // to validate.
                return new TypeRef(CheckShape(FacilityExpression.ResultKind().GetShape(),
                                              PriorityModeExpression.ResultKind().GetShape(),
                                              RemovalModeExpression.ResultKind().GetShape(),
                                              null));
            }
            return new TypeRef(CheckShape(FacilityExpression.ResultKind().GetShape(),
                                          PriorityModeExpression.ResultKind().GetShape(),
                                          RemovalModeExpression.ResultKind().GetShape(),
                                          TransferBlockExpression.ResultKind().GetShape()));
        }

        /// <summary>
        /// Analyze the output type of simulation expression, reporting an error if the arguments are invalid.
        /// </summary>
        public override TypeRef ResolveSourceEntity()
        {
            // RequireKind is read for each operand before RequireShape runs, so any error that
            // RequireKind raises comes before the shape checks.
            if (TransferBlockExpression == null)
            {
                return new TypeRef(RequireShape(FacilityExpression.RequireKind().GetShape(),
                                                PriorityModeExpression.RequireKind().GetShape(),
                                                RemovalModeExpression.RequireKind().GetShape(),
                                                null));
            }
            return new TypeRef(RequireShape(FacilityExpression.RequireKind().GetShape(),
                                            PriorityModeExpression.RequireKind().GetShape(),
                                            RemovalModeExpression.RequireKind().GetShape(),
                                            TransferBlockExpression.RequireKind().GetShape()));
        }

        /// <summary>
        /// Compiling the expression into a script.
        /// </summary>
        public override string BuildBindScript(string prefix)
        {
            // The script form follows the operands: four nested Bind calls with a transfer chain,
            // three without.
            if (TransferBlockExpression != null)
            {
                // Each nested Bind names the previous result: facility as r, priority mode as m1,
                // removal mode as m2, transfer chain as b. Doubled braces are string.Format
                // escapes for literal braces. TransferTransactName is inserted as raw text through
                // {4}, not as a quoted string; a name t gives PreemptBlockViaTransfer(r, m1, m2,
                // b, t).
                return string.Format(
                    "simulation.Bind({0}, function(r) {{\n" +
                    "  return simulation.Bind({1}, function(m1) {{\n" +
                    "    return simulation.Bind({2}, function(m2) {{\n" +
                    "      return simulation.Bind({3}, function(b) {{\n" +
                    "        return simulation.Return (TranslationOptionModule.PreemptBlockViaTransfer(r, m1, m2, b, {4}));\n" +
                    "      }})\n" +
                    "    }})\n" +
                    "  }})\n" +
                    "}})",
                    FacilityExpression.ToScript(prefix),
                    PriorityModeExpression.ToScript(prefix),
                    RemovalModeExpression.ToScript(prefix),
                    TransferBlockExpression.ToScript(prefix),
                    TransferTransactName);
            }
            // Without a transfer chain, only the three operand scripts are bound and
            // PreemptBlock(r, m1, m2) is returned.
            return string.Format(
                "simulation.Bind({0}, function(r) {{\n" +
                "  return simulation.Bind({1}, function(m1) {{\n" +
                "    return simulation.Bind({2}, function(m2) {{\n" +
                "      return simulation.Return (TranslationOptionModule.PreemptBlock(r, m1, m2));\n" +
                "    }})\n" +
                "  }})\n" +
                "}})",
                FacilityExpression.ToScript(prefix),
                PriorityModeExpression.ToScript(prefix),
                RemovalModeExpression.ToScript(prefix));
        }

        /// <summary>
        /// Compiling the expression into a code expression.
        /// </summary>
        public override ValueExpression CreateExpression()
        {
            // The builder turns every operand into code in its constructor, so cast errors show up
            // here rather than later in CreateCode.
            return new PreemptCodeBuilder(this);
        }

        /// <summary>
        /// Compiling the expression into a code expression.
        /// </summary>
        public override ValueExpression CreateExpression(CD.CodeExpression[] args)
        {
            // The args array is handed to each operand's CreateCodeExpression in the builder.
            return new PreemptCodeBuilder(this, args);
        }

        /// <summary>
        /// All five Emit overrides leave their collections unchanged; the only CodeDom output this
        /// class produces is the expression built by PreemptCodeBuilder.CreateCode.
        /// </summary>
        public override void EmitTypeMembers(CD.CodeTypeMemberCollection members,
                                             GenOptions options)
        {
        }

        public override void EmitStatements(CD.CodeStatementCollection statements,
                                            GenOptions options)
        {
        }

        public override void EmitStatementsAt(CD.CodeStatementCollection statements,
                                              GenOptions options,
                                              int parameterNum)
        {
        }

        public override void EmitDeclarations(CD.CodeStatementCollection statements,
                                              GenOptions options)
        {
        }

        public override void EmitPostStatements(CD.CodeStatementCollection statements,
                                                GenOptions options)
        {
        }

        /// <summary>
        /// Returns the block that this expression stands for.
        /// </summary>
        public override Operand ResolveBlock()
        {
            // A node with no owner, or whose owner is not a simulation context, resolves to the
            // queueing PreemptBlock built from the stored operands.
            if (PreemptOwner == null || !PreemptOwner.IsSimulationContext())
            {
                if (TransferBlockExpression == null)
                {
                    return new global::App.Queueing.PreemptBlock(FacilityExpression, PriorityModeExpression, RemovalModeExpression);
                }
                else
                {
                    // The transfer overload also receives the transact name, keeping the pair
                    // together.
                    return new global::App.Queueing.PreemptBlock(FacilityExpression, PriorityModeExpression, RemovalModeExpression, TransferBlockExpression, TransferTransactName);
                }
            }
            else
            {
                // Inside a simulation context the block resolves to an IdentityBlock in place of a
                // preempt block.
                return new Blocks.IdentityBlock();
            }
        }

        /// <summary>
        /// Returns the string representation of this expression.
        /// </summary>
        public override string ToString()
        {
            // The text mirrors the constructor in use; the transfer form adds "transfer(chain) via
            // transact.name".
            if (TransferBlockExpression == null)
            {
                return
                  "Block.preempt(" +
                    FacilityExpression +
                    ", priorityMode=" + PriorityModeExpression +
                    ", removalMode=" + RemovalModeExpression +
                    ")";
            }
            else
            {
                return
                "Block.preempt(" +
                  FacilityExpression +
                  ", priorityMode=" + PriorityModeExpression +
                  ", removalMode=" + RemovalModeExpression +
                  ", transfer(" + TransferBlockExpression + ") via transact." + TransferTransactName +
                  ")";
            }
        }

        /// <summary>
        /// Represents a translation helper for compilation.
        /// </summary>
        protected class PreemptCodeBuilder: CountExpressionBase, ValueExpression
        {
            /// <summary>
            /// Explicit casts are used, so an operand whose code expression has a different type
            /// fails here with InvalidCastException.
            /// </summary>
            public PreemptCodeBuilder(PreemptBlock expression)
            {
                // The facility operand must produce a FacilityArgument, a narrower type than the
                // ArgumentExpression used for the two mode operands.
                this.facilityCode = (FacilityArgument)expression.FacilityExpression.CreateCodeExpression();
                this.priorityModeCode = (ArgumentExpression)expression.PriorityModeExpression.CreateCodeExpression();
                this.removalModeCode = (ArgumentExpression)expression.RemovalModeExpression.CreateCodeExpression();
                // With no transfer chain the code stays null, and CreateCode then picks the
                // three-argument call.
                this.transferCode = expression.TransferBlockExpression != null ? (CountExpressionBase)expression.TransferBlockExpression.CreateCodeExpression() : null;
                // The mode name is kept only when a transfer chain exists; otherwise it is dropped
                // to null even if one was set.
                this.transferMode = expression.TransferBlockExpression != null ? expression.TransferTransactName : null;
            }

            public PreemptCodeBuilder(PreemptBlock expression,
                                      CD.CodeExpression[] args)
            {
                // Same as the other constructor, but the args array is forwarded to every
                // operand's code builder.
                this.facilityCode = (FacilityArgument)expression.FacilityExpression.CreateCodeExpression(args);
                this.priorityModeCode = (ArgumentExpression)expression.PriorityModeExpression.CreateCodeExpression(args);
                this.removalModeCode = (ArgumentExpression)expression.RemovalModeExpression.CreateCodeExpression(args);
                this.transferCode = expression.TransferBlockExpression != null ? (CountExpressionBase)expression.TransferBlockExpression.CreateCodeExpression(args) : null;
                this.transferMode = expression.TransferBlockExpression != null ? expression.TransferTransactName : null;
            }

            /// <summary>
            /// Returns the code expression.
            /// </summary>
            public virtual CD.CodeExpression CreateCode()
            {
                // The null test on transferCode chooses the PreemptCall.Create overload, matching
                // the choice made in BuildBindScript.
                if (transferCode == null)
                {
                    return
                        PreemptCall.Create(
                            facilityCode,
                            priorityModeCode,
                            removalModeCode);
                }
                else
                {
                    // The transfer overload takes the chain's code and the transact name along
                    // with the three operand codes.
                    return
                        PreemptCall.Create(
                            facilityCode,
                            priorityModeCode,
                            removalModeCode,
                            transferCode,
                            transferMode);
                }
            }

            /// <summary>
            /// Set once in the constructors; CreateCode reads these fields and does not rebuild
            /// them.
            /// </summary>
            private readonly FacilityArgument facilityCode;
            private readonly ArgumentExpression priorityModeCode;
            private readonly ArgumentExpression removalModeCode;
            /// <summary>
            /// Null means no transfer; CreateCode tests this field alone to choose the call form.
            /// </summary>
            private readonly CountExpressionBase transferCode;
            private readonly string transferMode;
        }

        /// <summary>
        /// Null for nodes built by the public constructors; set only by the protected ones that
        /// GenerateChained calls.
        /// </summary>
        private readonly EvalContext PreemptOwner;
        private readonly Operand FacilityExpression;
        private readonly Operand PriorityModeExpression;
        private readonly Operand RemovalModeExpression;
        /// <summary>
        /// When null, the block has no transfer, and TransferTransactName is not used by the code
        /// builder.
        /// </summary>
        private readonly Operand TransferBlockExpression;
        private readonly string TransferTransactName;
    }
}
