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
    public class QueueWaitTimeBlock: ComputationBase
    {
        #region Constructors

        /// <summary>
        /// This is an internal constructor.
        /// </summary>
        protected QueueWaitTimeBlock(EvalContext owner,
                                     Operand queueExpression)
        {
            // The owner is set only through GenerateChained and goes to every QueueWaitTimeCode
            // call.
            this.WaitTimeOwner = owner;
            this.WaitTimeExpression = queueExpression;
        }

        /// <summary>
        /// Initializes a new expression.
        /// </summary>
        public QueueWaitTimeBlock(Operand queueExpression)
        {
            this.WaitTimeOwner = null;
            this.WaitTimeExpression = queueExpression;
        }

        #endregion Constructors

        /// <summary>
        /// Generates the expression in the specified context.
        /// </summary>
        public override ExpressionNode Generate(EvalContext context)
        {
            // The queue operand is ignored: the generated value is always EmptySamplingStats.
            return new StreamAndUnlinkExpressions.ReturnExpression(new F.EmptySamplingStats()).Generate(context);
        }

        /// <summary>
        /// Propagating the compilation environment.
        /// </summary>
        public override ExpressionNode GenerateChained(EvalContext context)
        {
            return new QueueWaitTimeBlock(context, WaitTimeExpression.TranslateDirect(context));
        }

        /// <summary>
        /// Analyze the output type of simulation expression.
        /// </summary>
        public override TypeRef ResolveTargetEntity()
        {
            // The result is SamplingStats. A non-queue argument gives TypeRef.Undefined, not an
            // error.
            if (ActionShape.IsQueue(WaitTimeExpression.ResultKind().GetShape()))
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
            if (ActionShape.IsQueue(WaitTimeExpression.RequireKind().GetShape()))
            {
                return new TypeRef(ActionShape.SamplingStats);
            }
            // The error is attached to the queue operand.
            throw new CompilationError(WaitTimeExpression, "Expected the queue entity");
        }

        /// <summary>
        /// Compiling the expression into a script.
        /// </summary>
        public override string BuildBindScript(string prefix)
        {
            // The helper's result is returned without simulation.Return.
            return string.Format(
                "simulation.Bind({0}, function(r) {{\n" +
                "  return TranslationOptionModule.QueueWaitTimeDynamicsExpression (r);\n" +
                "}})", WaitTimeExpression.ToScript(prefix));
        }

        /// <summary>
        /// Compiling the expression into a code expression.
        /// </summary>
        public override ValueExpression CreateExpression()
        {
            return new QueueWaitTimeCodeBuilder(this);
        }

        /// <summary>
        /// Compiling the expression into a code expression.
        /// </summary>
        public override ValueExpression CreateExpression(CD.CodeExpression[] args)
        {
            return new QueueWaitTimeCodeBuilder(this, args);
        }

        public override void EmitTypeMembers(CD.CodeTypeMemberCollection members,
                                             GenOptions options)
        {
            // Emission is delegated to QueueWaitTimeCode with the owner and the operand.
            QueueWaitTimeCode.EmitTypeMembers(members, options, WaitTimeOwner, WaitTimeExpression);
        }

        public override void EmitStatements(CD.CodeStatementCollection statements,
                                            GenOptions options)
        {
            QueueWaitTimeCode.EmitStatements(statements, options, WaitTimeOwner, WaitTimeExpression);
        }

        public override void EmitStatementsAt(CD.CodeStatementCollection statements,
                                              GenOptions options,
                                              int parameterNum)
        {
            QueueWaitTimeCode.EmitStatementsAt(statements, options, parameterNum, WaitTimeOwner, WaitTimeExpression);
        }

        public override void EmitDeclarations(CD.CodeStatementCollection statements,
                                              GenOptions options)
        {
            QueueWaitTimeCode.EmitDeclarations(statements, options, WaitTimeOwner, WaitTimeExpression);
        }

        public override void EmitPostStatements(CD.CodeStatementCollection statements,
                                                GenOptions options)
        {
            QueueWaitTimeCode.EmitPostStatements(statements, options, WaitTimeOwner, WaitTimeExpression);
        }

        /// <summary>
        /// Returns the block that this expression stands for.
        /// </summary>
        public override Operand ResolveBlock()
        {
            // This always builds QueueWaitTimeTranslator, whatever the owner.
            return new global::App.Queueing.QueueWaitTimeTranslator(WaitTimeExpression);
        }

        /// <summary>
        /// Returns the string representation of this expression.
        /// </summary>
        public override string ToString()
        {
            return "Queue.waitTime(" + WaitTimeExpression + ")";
        }

        /// <summary>
        /// Represents a translation helper for compilation.
        /// </summary>
        protected class QueueWaitTimeCodeBuilder: SamplingStatsBuilderBase, ValueExpression
        {
            public QueueWaitTimeCodeBuilder(QueueWaitTimeBlock expression)
            {
                // Only the owner is kept. The stats code is produced by QueueWaitTimeCode from it.
                this.owner = expression.WaitTimeOwner;
            }

            public QueueWaitTimeCodeBuilder(QueueWaitTimeBlock expression,
                                            CD.CodeExpression[] args)
            {
                this.owner = expression.WaitTimeOwner;
            }

            public virtual CD.CodeExpression CreateStatsCode()
            {
                // The only code form is stats code, matching the SamplingStats shape.
                return QueueWaitTimeCode.CreateStatsCode(owner);
            }

            private readonly EvalContext owner;
        }

        private readonly EvalContext WaitTimeOwner;
        private readonly Operand WaitTimeExpression;
    }
}
