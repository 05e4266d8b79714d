/*
 * Treats one queue operand as a block whose result is a sampling-statistics value, reached through
 * a script call named QueueNonZeroEntryWaitTimeDynamicsExpression. A block built with the public
 * constructor has no context. GenerateChained translates the operand in a given context and
 * returns a new block bound to that context, and that context then flows into every
 * QueueNonZeroEntryWaitTimeCode helper and into the nested code builder. Type resolution accepts
 * only queue-shaped operands and reports SamplingStats: ResolveTargetEntity returns Undefined for
 * anything else, while ResolveSourceEntity throws. Direct generation ignores the operand, and
 * BuildBindScript and ToString render text forms of the same property.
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
    using Translation;
    using CD = System.CodeDom;

    /// <summary>
    /// Represents a queue property.
    /// </summary>
    public class QueueNonZeroEntryWaitTimeBlock: ComputationBase
    {
        #region Constructors

        /// <summary>
        /// This is an internal constructor.
        /// </summary>
        protected QueueNonZeroEntryWaitTimeBlock(EvalContext owner,
                                                 Operand queueExpression)
        {
            // Keeps the context that GenerateChained passes in, so later emit calls and the nested
            // builder use the same context the operand was translated in.
            this.NonZeroEntryWaitTimeOwner = owner;
            this.NonZeroEntryWaitTimeExpression = queueExpression;
        }

        /// <summary>
        /// Initializes a new expression.
        /// </summary>
        public QueueNonZeroEntryWaitTimeBlock(Operand queueExpression)
        {
            // A block made from source carries a null owner, and that null is what the emit
            // helpers and CreateStatsCode receive until GenerateChained builds a context-bound
            // copy.
            this.NonZeroEntryWaitTimeOwner = null;
            this.NonZeroEntryWaitTimeExpression = queueExpression;
        }

        #endregion Constructors

        /// <summary>
        /// Generates the expression in the specified context.
        /// </summary>
        public override ExpressionNode Generate(EvalContext context)
        {
            // The stored operand and owner are not read here: for any context the result is a
            // return expression wrapping an empty sampling-stats value, generated in that context.
            return new StreamAndUnlinkExpressions.ReturnExpression(new F.EmptySamplingStats()).Generate(context);
        }

        /// <summary>
        /// Propagating the compilation environment.
        /// </summary>
        public override ExpressionNode GenerateChained(EvalContext context)
        {
            // Translates the operand first and wraps the result in a fresh block bound to context,
            // leaving this instance unchanged, because both fields are readonly.
            return new QueueNonZeroEntryWaitTimeBlock(context, NonZeroEntryWaitTimeExpression.TranslateDirect(context));
        }

        /// <summary>
        /// Analyze the output type of simulation expression.
        /// </summary>
        public override TypeRef ResolveTargetEntity()
        {
            // This is the lenient check: it uses ResultKind, and a non-queue shape falls through
            // to Undefined instead of raising an error.
            if (ActionShape.IsQueue(NonZeroEntryWaitTimeExpression.ResultKind().GetShape()))
            {
                return new TypeRef(ActionShape.SamplingStats);
            }
            return TypeRef.Undefined;
        }

        /// <summary>
        /// Analyze the output type of simulation expression, reporting an error if the argument is not a queue.
        /// </summary>
        public override TypeRef ResolveSourceEntity()
        {
            // This is the strict counterpart: it uses RequireKind, and a non-queue operand ends in
            // a CompilationError attached to the operand rather than in Undefined.
            if (ActionShape.IsQueue(NonZeroEntryWaitTimeExpression.RequireKind().GetShape()))
            {
                return new TypeRef(ActionShape.SamplingStats);
            }
            throw new CompilationError(NonZeroEntryWaitTimeExpression, "Expected the queue entity");
        }

        /// <summary>
        /// Compiling the expression into a script.
        /// </summary>
        public override string BuildBindScript(string prefix)
        {
            // Braces are doubled because string.Format reads single braces as placeholders. With
            // an operand script q, the output is simulation.Bind(q, function(r) { return
            // TranslationOptionModule.QueueNonZeroEntryWaitTimeDynamicsExpression (r); }).
            return string.Format(
                "simulation.Bind({0}, function(r) {{\n" +
                "  return TranslationOptionModule.QueueNonZeroEntryWaitTimeDynamicsExpression (r);\n" +
                "}})", NonZeroEntryWaitTimeExpression.ToScript(prefix));
        }

        /// <summary>
        /// Compiling the expression into a code expression.
        /// </summary>
        public override ValueExpression CreateExpression()
        {
            // The builder copies only the owner context from this block, not the operand.
            return new QueueNonZeroEntryWaitTimeCodeBuilder(this);
        }

        /// <summary>
        /// Compiling the expression into a code expression.
        /// </summary>
        public override ValueExpression CreateExpression(CD.CodeExpression[] args)
        {
            // Builds the same kind of builder as the parameterless overload, with the supplied
            // CodeDom arguments passed along.
            return new QueueNonZeroEntryWaitTimeCodeBuilder(this, args);
        }

        public override void EmitTypeMembers(CD.CodeTypeMemberCollection members,
                                             GenOptions options)
        {
            // Each emit method hands the stored context and operand to the matching
            // QueueNonZeroEntryWaitTimeCode helper, and the context is null unless this block came
            // from GenerateChained.
            QueueNonZeroEntryWaitTimeCode.EmitTypeMembers(members, options, NonZeroEntryWaitTimeOwner, NonZeroEntryWaitTimeExpression);
        }

        public override void EmitStatements(CD.CodeStatementCollection statements,
                                            GenOptions options)
        {
            QueueNonZeroEntryWaitTimeCode.EmitStatements(statements, options, NonZeroEntryWaitTimeOwner, NonZeroEntryWaitTimeExpression);
        }

        public override void EmitStatementsAt(CD.CodeStatementCollection statements,
                                              GenOptions options,
                                              int parameterNum)
        {
            // parameterNum is passed ahead of the context and operand, following the helper's
            // parameter order.
            QueueNonZeroEntryWaitTimeCode.EmitStatementsAt(statements, options, parameterNum, NonZeroEntryWaitTimeOwner, NonZeroEntryWaitTimeExpression);
        }

        public override void EmitDeclarations(CD.CodeStatementCollection statements,
                                              GenOptions options)
        {
            QueueNonZeroEntryWaitTimeCode.EmitDeclarations(statements, options, NonZeroEntryWaitTimeOwner, NonZeroEntryWaitTimeExpression);
        }

        public override void EmitPostStatements(CD.CodeStatementCollection statements,
                                                GenOptions options)
        {
            QueueNonZeroEntryWaitTimeCode.EmitPostStatements(statements, options, NonZeroEntryWaitTimeOwner, NonZeroEntryWaitTimeExpression);
        }

        /// <summary>
        /// Returns the block that this expression stands for.
        /// </summary>
        public override Operand ResolveBlock()
        {
            // Maps this expression to a QueueNonZeroEntryWaitTime operand over the same queue
            // expression, and the stored context is not passed on.
            return new global::App.Queueing.QueueNonZeroEntryWaitTime(NonZeroEntryWaitTimeExpression);
        }

        /// <summary>
        /// Returns the string representation of this expression.
        /// </summary>
        public override string ToString()
        {
            // The operand is concatenated through its own string form, so an operand printed as q
            // gives Queue.nonZeroEntryWaitTime(q).
            return "Queue.nonZeroEntryWaitTime(" + NonZeroEntryWaitTimeExpression + ")";
        }

        /// <summary>
        /// Represents a translation helper for compilation.
        /// </summary>
        protected class QueueNonZeroEntryWaitTimeCodeBuilder: SamplingStatsBuilderBase, ValueExpression
        {
            /// <summary>
            /// Produces the statistics code from the owner context alone, which is copied from the
            /// block when the builder is constructed.
            /// </summary>
            public QueueNonZeroEntryWaitTimeCodeBuilder(QueueNonZeroEntryWaitTimeBlock expression)
            {
                this.owner = expression.NonZeroEntryWaitTimeOwner;
            }

            public QueueNonZeroEntryWaitTimeCodeBuilder(QueueNonZeroEntryWaitTimeBlock expression,
                                                        CD.CodeExpression[] args)
            {
                this.owner = expression.NonZeroEntryWaitTimeOwner;
            }

            public virtual CD.CodeExpression CreateStatsCode()
            {
                // Delegates to the static helper with the copied context, which is null for blocks
                // that have not been chained.
                return QueueNonZeroEntryWaitTimeCode.CreateStatsCode(owner);
            }

            private readonly EvalContext owner;
        }

        /// <summary>
        /// Null for blocks made by the public constructor, and set to a context only through the
        /// protected constructor that GenerateChained calls.
        /// </summary>
        private readonly EvalContext NonZeroEntryWaitTimeOwner;
        /// <summary>
        /// Holds the queue operand, which both resolve methods check for a queue shape and every
        /// emit helper receives.
        /// </summary>
        private readonly Operand NonZeroEntryWaitTimeExpression;
    }
}
