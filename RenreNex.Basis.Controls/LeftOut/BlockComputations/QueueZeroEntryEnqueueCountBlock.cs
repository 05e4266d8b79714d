/*
 * Treats one queue operand as a block whose result has the IntDynamics type, reached through a
 * script call named QueueZeroEntryEnqueueCountDynamicsExpression. A block built from source
 * carries no context. GenerateChained translates the operand and returns a new block bound to the
 * context, and that context then travels to the QueueZeroEntryEnqueueCountCode helpers through
 * each emit method and the nested builder. Only queue-shaped operands resolve to IntDynamics:
 * ResolveTargetEntity returns Undefined for others, while ResolveSourceEntity throws a
 * CompilationError. Direct generation yields the constant 0, and the builder offers object, int
 * and float code forms of the value.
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
    public class QueueZeroEntryEnqueueCountBlock: ComputationBase
    {
        #region Constructors

        /// <summary>
        /// This is an internal constructor.
        /// </summary>
        protected QueueZeroEntryEnqueueCountBlock(EvalContext owner,
                                                  Operand queueExpression)
        {
            // Keeps the context from GenerateChained so that the emit helpers and the builder see
            // the same context the operand was translated in.
            this.ZeroEntryEnqueueCountOwner = owner;
            this.ZeroEntryEnqueueCountExpression = queueExpression;
        }

        /// <summary>
        /// Initializes a new expression.
        /// </summary>
        public QueueZeroEntryEnqueueCountBlock(Operand queueExpression)
        {
            // A null owner marks a block that has not been chained yet, and the emit helpers
            // receive this null as it is.
            this.ZeroEntryEnqueueCountOwner = null;
            this.ZeroEntryEnqueueCountExpression = queueExpression;
        }

        #endregion Constructors

        /// <summary>
        /// Generates the expression in the specified context.
        /// </summary>
        public override ExpressionNode Generate(EvalContext context)
        {
            // The operand is not read here: for any context, direct generation produces a return
            // expression around the integer constant 0.
            return new StreamAndUnlinkExpressions.ReturnExpression(new TypedExpressions.IntConstantExpression(0)).Generate(context);
        }

        /// <summary>
        /// Propagating the compilation environment.
        /// </summary>
        public override ExpressionNode GenerateChained(EvalContext context)
        {
            // Translates the operand in context before building the new block, and this instance
            // stays unchanged because its fields are readonly.
            return new QueueZeroEntryEnqueueCountBlock(context, ZeroEntryEnqueueCountExpression.TranslateDirect(context));
        }

        /// <summary>
        /// Analyze the output type of simulation expression.
        /// </summary>
        public override TypeRef ResolveTargetEntity()
        {
            // Uses ResultKind, and a non-queue operand yields Undefined with no error, so callers
            // can check the type without an exception.
            if (ActionShape.IsQueue(ZeroEntryEnqueueCountExpression.ResultKind().GetShape()))
            {
                // The result type here is IntDynamics, not the SamplingStats used by the wait-time
                // blocks.
                return new TypeRef(ActionShape.IntDynamics);
            }
            return TypeRef.Undefined;
        }

        /// <summary>
        /// Analyze the output type of simulation expression, reporting an error if the argument is not a queue.
        /// </summary>
        public override TypeRef ResolveSourceEntity()
        {
            // The strict variant uses RequireKind and reaches the throw below when the shape is
            // not a queue.
            if (ActionShape.IsQueue(ZeroEntryEnqueueCountExpression.RequireKind().GetShape()))
            {
                return new TypeRef(ActionShape.IntDynamics);
            }
            // The error is tied to the operand expression, so it is reported against the argument
            // rather than the whole block.
            throw new CompilationError(ZeroEntryEnqueueCountExpression, "Expected the queue entity");
        }

        /// <summary>
        /// Compiling the expression into a script.
        /// </summary>
        public override string BuildBindScript(string prefix)
        {
            // Doubled braces stay literal through string.Format. With operand script q, the output
            // is simulation.Bind(q, function(r) { ... }), and its body passes r to
            // QueueZeroEntryEnqueueCountDynamicsExpression.
            return string.Format(
                "simulation.Bind({0}, function(r) {{\n" +
                "  return TranslationOptionModule.QueueZeroEntryEnqueueCountDynamicsExpression (r);\n" +
                "}})", ZeroEntryEnqueueCountExpression.ToScript(prefix));
        }

        /// <summary>
        /// Compiling the expression into a code expression.
        /// </summary>
        public override ValueExpression CreateExpression()
        {
            // The builder copies only the owner context, not the operand.
            return new QueueZeroEntryEnqueueCountCodeBuilder(this);
        }

        /// <summary>
        /// Compiling the expression into a code expression.
        /// </summary>
        public override ValueExpression CreateExpression(CD.CodeExpression[] args)
        {
            // Builds the same kind of builder as the parameterless overload, with the supplied
            // CodeDom arguments passed along.
            return new QueueZeroEntryEnqueueCountCodeBuilder(this, args);
        }

        public override void EmitTypeMembers(CD.CodeTypeMemberCollection members,
                                             GenOptions options)
        {
            // Every emit method forwards the stored context and operand unchanged to the
            // QueueZeroEntryEnqueueCountCode helper of the same name.
            QueueZeroEntryEnqueueCountCode.EmitTypeMembers(members, options, ZeroEntryEnqueueCountOwner, ZeroEntryEnqueueCountExpression);
        }

        public override void EmitStatements(CD.CodeStatementCollection statements,
                                            GenOptions options)
        {
            QueueZeroEntryEnqueueCountCode.EmitStatements(statements, options, ZeroEntryEnqueueCountOwner, ZeroEntryEnqueueCountExpression);
        }

        public override void EmitStatementsAt(CD.CodeStatementCollection statements,
                                              GenOptions options,
                                              int parameterNum)
        {
            // The parameter index comes before the context and operand in the helper call.
            QueueZeroEntryEnqueueCountCode.EmitStatementsAt(statements, options, parameterNum, ZeroEntryEnqueueCountOwner, ZeroEntryEnqueueCountExpression);
        }

        public override void EmitDeclarations(CD.CodeStatementCollection statements,
                                              GenOptions options)
        {
            QueueZeroEntryEnqueueCountCode.EmitDeclarations(statements, options, ZeroEntryEnqueueCountOwner, ZeroEntryEnqueueCountExpression);
        }

        public override void EmitPostStatements(CD.CodeStatementCollection statements,
                                                GenOptions options)
        {
            QueueZeroEntryEnqueueCountCode.EmitPostStatements(statements, options, ZeroEntryEnqueueCountOwner, ZeroEntryEnqueueCountExpression);
        }

        /// <summary>
        /// Returns the block that this expression stands for.
        /// </summary>
        public override Operand ResolveBlock()
        {
            // Resolves to a QueueZeroEntryEnqueueCount operand over the same queue expression, and
            // the context is not carried over.
            return new global::App.Queueing.QueueZeroEntryEnqueueCount(ZeroEntryEnqueueCountExpression);
        }

        /// <summary>
        /// Returns the string representation of this expression.
        /// </summary>
        public override string ToString()
        {
            // For an operand printed as q, this gives Queue.zeroEntryEnqueueCount(q).
            return "Queue.zeroEntryEnqueueCount(" + ZeroEntryEnqueueCountExpression + ")";
        }

        /// <summary>
        /// Represents a translation helper for compilation.
        /// </summary>
        protected class QueueZeroEntryEnqueueCountCodeBuilder: ArgumentExpression, ValueExpression
        {
            /// <summary>
            /// This builder derives from ArgumentExpression instead of a sampling-stats builder,
            /// because the value is an integer that can be requested as object, int or float code.
            /// </summary>
            public QueueZeroEntryEnqueueCountCodeBuilder(QueueZeroEntryEnqueueCountBlock expression)
            {
                this.owner = expression.ZeroEntryEnqueueCountOwner;
            }

            public QueueZeroEntryEnqueueCountCodeBuilder(QueueZeroEntryEnqueueCountBlock expression,
                                                         CD.CodeExpression[] args)
            {
                this.owner = expression.ZeroEntryEnqueueCountOwner;
            }

            /// <summary>
            /// Each Create method calls the static helper of the same name with the copied owner
            /// context.
            /// </summary>
            public virtual CD.CodeExpression CreateObjectCode()
            {
                return QueueZeroEntryEnqueueCountCode.CreateObjectCode(owner);
            }

            public virtual CD.CodeExpression CreateIntCode()
            {
                // The int form is requested separately from the object and float forms, and each
                // one builds its own expression through the helper.
                return QueueZeroEntryEnqueueCountCode.CreateIntCode(owner);
            }

            public virtual CD.CodeExpression CreateFloatCode()
            {
                return QueueZeroEntryEnqueueCountCode.CreateFloatCode(owner);
            }

            /// <summary>
            /// Copied from the block when the builder is constructed, and null if that block was
            /// never chained.
            /// </summary>
            private readonly EvalContext owner;
        }

        /// <summary>
        /// Set only by the protected constructor, which GenerateChained uses, and null otherwise.
        /// </summary>
        private readonly EvalContext ZeroEntryEnqueueCountOwner;
        /// <summary>
        /// Holds the queue operand that both resolve methods inspect and every emit helper
        /// receives.
        /// </summary>
        private readonly Operand ZeroEntryEnqueueCountExpression;
    }
}
