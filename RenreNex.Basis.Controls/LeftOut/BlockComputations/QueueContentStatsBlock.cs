/*
 * Models queue content statistics as an integer timing-stats value for the compilation back ends.
 * A fresh instance holds only the queue operand, and GenerateChained yields a copy bound to a
 * context with its operand translated there. Shape checks accept only queue operands and report
 * IntTimingStats. Script output binds the operand and calls a stats dynamics function. Code output
 * is delegated to QueueContentStatsCode, directly for the emit steps or through
 * QueueContentStatsCodeBuilder, and ResolveBlock maps the expression onto
 * App.Queueing.QueueContentStats.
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
    public class QueueContentStatsBlock: ComputationBase
    {
        #region Constructors

        /// <summary>
        /// This is an internal constructor.
        /// </summary>
        protected QueueContentStatsBlock(EvalContext owner,
                                         Operand queueExpression)
        {
            // The owner is the context from GenerateChained and is handed unchanged to every
            // QueueContentStatsCode call.
            this.QueueContentStatsOwner = owner;
            this.QueueContentStatsExpression = queueExpression;
        }

        /// <summary>
        /// Initializes a new expression.
        /// </summary>
        public QueueContentStatsBlock(Operand queueExpression)
        {
            // The owner is null for instances built from an operand alone; the emit methods and
            // the builder receive that null as is.
            this.QueueContentStatsOwner = null;
            this.QueueContentStatsExpression = queueExpression;
        }

        #endregion Constructors

        /// <summary>
        /// Generates the expression in the specified context.
        /// </summary>
        public override ExpressionNode Generate(EvalContext context)
        {
            // The queue operand is not used here: the generated node returns an
            // IntTimingStatsAddBlock that combines an empty timing-stats value with the integer
            // constant 0, all generated in the given context.
            return new StreamAndUnlinkExpressions.ReturnExpression(
                new Blocks.IntTimingStatsAddBlock(new F.EmptyTimingStats(), new TypedExpressions.IntConstantExpression(0))).Generate(context);
        }

        /// <summary>
        /// Propagating the compilation environment.
        /// </summary>
        public override ExpressionNode GenerateChained(EvalContext context)
        {
            // The operand is translated first and then stored beside the context it was translated
            // in, which is how owner and operand stay matched for the emit methods.
            return new QueueContentStatsBlock(context, QueueContentStatsExpression.TranslateDirect(context));
        }

        /// <summary>
        /// Analyze the output type of simulation expression.
        /// </summary>
        public override TypeRef ResolveTargetEntity()
        {
            // The lenient check gives TypeRef.Undefined for a non-queue operand shape instead of
            // raising an error.
            if (ActionShape.IsQueue(QueueContentStatsExpression.ResultKind().GetShape()))
            {
                return new TypeRef(ActionShape.IntTimingStats);
            }
            return TypeRef.Undefined;
        }

        /// <summary>
        /// Analyze the output type of simulation expression, reporting an error if the argument is not a queue.
        /// </summary>
        public override TypeRef ResolveSourceEntity()
        {
            // The strict check uses RequireKind and throws a CompilationError at the operand when
            // it is not a queue; a queue gives IntTimingStats, the same result as the lenient
            // check.
            if (ActionShape.IsQueue(QueueContentStatsExpression.RequireKind().GetShape()))
            {
                return new TypeRef(ActionShape.IntTimingStats);
            }
            throw new CompilationError(QueueContentStatsExpression, "Expected the queue entity");
        }

        /// <summary>
        /// Compiling the expression into a script.
        /// </summary>
        public override string BuildBindScript(string prefix)
        {
            // With an operand script of q0, the doubled braces format to simulation.Bind(q0,
            // function(r) { return TranslationOptionModule.QueueContentStatsDynamicsExpression
            // (r); }) with line breaks kept; the prefix only reaches the operand's ToScript.
            return string.Format(
                "simulation.Bind({0}, function(r) {{\n" +
                "  return TranslationOptionModule.QueueContentStatsDynamicsExpression (r);\n" +
                "}})", QueueContentStatsExpression.ToScript(prefix));
        }

        /// <summary>
        /// Compiling the expression into a code expression.
        /// </summary>
        public override ValueExpression CreateExpression()
        {
            return new QueueContentStatsCodeBuilder(this);
        }

        /// <summary>
        /// Compiling the expression into a code expression.
        /// </summary>
        public override ValueExpression CreateExpression(CD.CodeExpression[] args)
        {
            return new QueueContentStatsCodeBuilder(this, args);
        }

        public override void EmitTypeMembers(CD.CodeTypeMemberCollection members,
                                             GenOptions options)
        {
            // All five emit steps share one pattern: forward to the QueueContentStatsCode method
            // of the same name, passing this instance's owner and operand.
            QueueContentStatsCode.EmitTypeMembers(members, options, QueueContentStatsOwner, QueueContentStatsExpression);
        }

        public override void EmitStatements(CD.CodeStatementCollection statements,
                                            GenOptions options)
        {
            QueueContentStatsCode.EmitStatements(statements, options, QueueContentStatsOwner, QueueContentStatsExpression);
        }

        public override void EmitStatementsAt(CD.CodeStatementCollection statements,
                                              GenOptions options,
                                              int parameterNum)
        {
            // parameterNum is passed through between the options and the owner, unchanged.
            QueueContentStatsCode.EmitStatementsAt(statements, options, parameterNum, QueueContentStatsOwner, QueueContentStatsExpression);
        }

        public override void EmitDeclarations(CD.CodeStatementCollection statements,
                                              GenOptions options)
        {
            QueueContentStatsCode.EmitDeclarations(statements, options, QueueContentStatsOwner, QueueContentStatsExpression);
        }

        public override void EmitPostStatements(CD.CodeStatementCollection statements,
                                                GenOptions options)
        {
            QueueContentStatsCode.EmitPostStatements(statements, options, QueueContentStatsOwner, QueueContentStatsExpression);
        }

        /// <summary>
        /// Returns the block that this expression stands for.
        /// </summary>
        public override Operand ResolveBlock()
        {
            // The block is built from the operand alone, without the owner context.
            return new global::App.Queueing.QueueContentStats(QueueContentStatsExpression);
        }

        /// <summary>
        /// Returns the string representation of this expression.
        /// </summary>
        public override string ToString()
        {
            // For an operand that prints as x, this gives Queue.contentStats(x).
            return "Queue.contentStats(" + QueueContentStatsExpression + ")";
        }

        /// <summary>
        /// Represents a translation helper for compilation.
        /// </summary>
        protected class QueueContentStatsCodeBuilder: CodeBuilderStatsBase, ValueExpression
        {
            /// <summary>
            /// Both constructors keep only the parent's owner; CreateStatsCode passes it to
            /// QueueContentStatsCode.CreateStatsCode to produce the stats code expression.
            /// </summary>
            public QueueContentStatsCodeBuilder(QueueContentStatsBlock expression)
            {
                this.owner = expression.QueueContentStatsOwner;
            }

            public QueueContentStatsCodeBuilder(QueueContentStatsBlock expression,
                                                CD.CodeExpression[] args)
            {
                this.owner = expression.QueueContentStatsOwner;
            }

            public virtual CD.CodeExpression CreateStatsCode()
            {
                return QueueContentStatsCode.CreateStatsCode(owner);
            }

            private readonly EvalContext owner;
        }

        /// <summary>
        /// These readonly fields are set once by a constructor; rebinding to a context creates a
        /// new instance through GenerateChained.
        /// </summary>
        private readonly EvalContext QueueContentStatsOwner;
        private readonly Operand QueueContentStatsExpression;
    }
}
