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
    /// Represents a queue block.
    /// </summary>
    public class QueueBlock: ComputationBase
    {
        #region Constructors

        /// <summary>
        /// This is an internal constructor.
        /// </summary>
        protected QueueBlock(EvalContext owner,
                             Operand queueExpression,
                             Operand incrementExpression)
        {
            // The owner is set only through GenerateChained and selects the ResolveBlock result.
            this.QueueOwner = owner;
            this.QueueExpression = queueExpression;
            this.IncrementExpression = incrementExpression;
        }

        /// <summary>
        /// Initializes a new expression.
        /// </summary>
        public QueueBlock(Operand queueExpression,
                          Operand incrementExpression)
        {
            this.QueueOwner = null;
            this.QueueExpression = queueExpression;
            this.IncrementExpression = incrementExpression;
        }

        #endregion Constructors

        /// <summary>
        /// Generates the expression in the specified context.
        /// </summary>
        public override ExpressionNode Generate(EvalContext context)
        {
            return new ForwardBuilder().Generate(context);
        }

        /// <summary>
        /// Propagating the compilation environment.
        /// </summary>
        public override ExpressionNode GenerateChained(EvalContext context)
        {
            // Both operands are translated in the same context, and the queue is translated first.
            return new QueueBlock(context,
                                  QueueExpression.TranslateDirect(context),
                                  IncrementExpression.TranslateDirect(context));
        }

        /// <summary>
        /// Checks the argument shapes without reporting errors.
        /// </summary>
        private ActionShape CheckShape(ActionShape queueShape, ActionShape incrementShape)
        {
            // Both conditions must hold. The result is QueueBlockShape, not the plain BlockShape
            // that preempt and priority return.
            if (ActionShape.IsQueue(queueShape) && ActionShape.IsScalar(incrementShape))
            {
                return ActionShape.QueueBlockShape;
            }
            // Any failure gives ComputationNothing.Shape silently. RequireShape decides which
            // argument to blame.
            return ComputationNothing.Shape;
        }

        /// <summary>
        /// Checks the argument shapes and reports an error for the first invalid argument.
        /// </summary>
        private ActionShape RequireShape(ActionShape queueShape, ActionShape incrementShape)
        {
            if (ActionShape.IsQueue(queueShape) && ActionShape.IsScalar(incrementShape))
            {
                return ActionShape.QueueBlockShape;
            }
            // The increment is blamed only when the queue is valid. If both are wrong, only the
            // error about the first argument is reported.
            if (ActionShape.IsQueue(queueShape))
            {
                throw new CompilationError(IncrementExpression, "Expected the second argument to be an integer increment");
            }
            throw new CompilationError(QueueExpression, "Expected the first argument to be a queue");
        }

        /// <summary>
        /// Analyze the output type of simulation expression.
        /// </summary>
        public override TypeRef ResolveTargetEntity()
        {
            return new TypeRef(CheckShape(QueueExpression.ResultKind().GetShape(), IncrementExpression.ResultKind().GetShape()));
        }

        /// <summary>
        /// Analyze the output type of simulation expression, reporting an error if the arguments are invalid.
        /// </summary>
        public override TypeRef ResolveSourceEntity()
        {
            return new TypeRef(RequireShape(QueueExpression.RequireKind().GetShape(), IncrementExpression.RequireKind().GetShape()));
        }

        /// <summary>
        /// Compiling the expression into a script.
        /// </summary>
        public override string BuildBindScript(string prefix)
        {
            // The queue is bound first as q and the increment second as n, matching the argument
            // order of TranslationOptionModule.QueueBlock.
            return string.Format(
                "simulation.Bind({0}, function(q) {{\n" +
                "  return simulation.Bind({1}, function(n) {{\n" +
                "    return simulation.Return (TranslationOptionModule.QueueBlock(q, n));\n" +
                "  }})\n" +
                "}})", QueueExpression.ToScript(prefix), IncrementExpression.ToScript(prefix));
        }

        /// <summary>
        /// Compiling the expression into a code expression.
        /// </summary>
        public override ValueExpression CreateExpression()
        {
            return new QueueCodeBuilder(this);
        }

        /// <summary>
        /// Compiling the expression into a code expression.
        /// </summary>
        public override ValueExpression CreateExpression(CD.CodeExpression[] args)
        {
            return new QueueCodeBuilder(this, args);
        }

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
            // Outside a simulation context, or with no owner, the queueing QueueBlock is built.
            // Otherwise an IdentityBlock is returned.
            if (QueueOwner == null || !QueueOwner.IsSimulationContext())
            {
                return new global::App.Queueing.QueueBlock(QueueExpression, IncrementExpression);
            }
            else
            {
                return new Blocks.IdentityBlock();
            }
        }

        /// <summary>
        /// Returns the string representation of this expression.
        /// </summary>
        public override string ToString()
        {
            // Example output: "Block.queue(q1, 2)".
            return "Block.queue(" + QueueExpression + ", " + IncrementExpression + ")";
        }

        /// <summary>
        /// Represents a translation helper for compilation.
        /// </summary>
        protected class QueueCodeBuilder: CountExpressionBase, ValueExpression
        {
            public QueueCodeBuilder(QueueBlock expression)
            {
                // The queue operand must yield a QueueArgument and the increment an
                // ArgumentExpression, or the cast throws.
                this.queueCode = (QueueArgument)expression.QueueExpression.CreateCodeExpression();
                this.incrementCode = (ArgumentExpression)expression.IncrementExpression.CreateCodeExpression();
            }

            public QueueCodeBuilder(QueueBlock expression,
                                    CD.CodeExpression[] args)
            {
                this.queueCode = (QueueArgument)expression.QueueExpression.CreateCodeExpression(args);
                this.incrementCode = (ArgumentExpression)expression.IncrementExpression.CreateCodeExpression(args);
            }

            /// <summary>
            /// Returns the code expression.
            /// </summary>
            public virtual CD.CodeExpression CreateCode()
            {
                // The increment is passed as the argument object itself, not as int code.
                return
                    QueueCall.Create(
                        queueCode,
                        incrementCode);
            }

            private readonly QueueArgument queueCode;
            private readonly ArgumentExpression incrementCode;
        }

        private readonly EvalContext QueueOwner;
        private readonly Operand QueueExpression;
        private readonly Operand IncrementExpression;
    }
}
