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
    /// Represents a priority block.
    /// </summary>
    public class PriorityBlock: ComputationBase
    {
        #region Constructors

        /// <summary>
        /// This is an internal constructor.
        /// </summary>
        protected PriorityBlock(EvalContext owner,
                                Operand priorityExpression)
        {
            // The owner is set only through GenerateChained and decides what ResolveBlock returns.
            this.PriorityOwner = owner;
            this.PriorityValueExpression = priorityExpression;
        }

        /// <summary>
        /// Initializes a new expression.
        /// </summary>
        public PriorityBlock(Operand priorityExpression)
        {
            // The public constructor leaves the owner null, so ResolveBlock builds the queueing
            // PriorityBlock until a context is bound.
            this.PriorityOwner = null;
            this.PriorityValueExpression = priorityExpression;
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
            // Only the priority operand is translated. The new instance carries the context as its
            // owner.
            return new PriorityBlock(context, PriorityValueExpression.TranslateDirect(context));
        }

        /// <summary>
        /// Checks the argument shape without reporting errors.
        /// </summary>
        private ActionShape CheckShape(ActionShape priorityShape)
        {
            // Only a scalar shape is checked. Whether the value is an integer, as the error
            // message says, is not tested here.
            if (ActionShape.IsScalar(priorityShape))
            {
                return ActionShape.BlockShape;
            }
            // A non-scalar priority gives ComputationNothing.Shape, not an error.
            return ComputationNothing.Shape;
        }

        /// <summary>
        /// Checks the argument shape and reports an error if it is invalid.
        /// </summary>
        private ActionShape RequireShape(ActionShape priorityShape)
        {
            if (ActionShape.IsScalar(priorityShape))
            {
                return ActionShape.BlockShape;
            }
            // The error is attached to the priority operand so that it points at the offending
            // argument.
            throw new CompilationError(PriorityValueExpression, "Expected an integer expression");
        }

        /// <summary>
        /// Analyze the output type of simulation expression.
        /// </summary>
        public override TypeRef ResolveTargetEntity()
        {
            return new TypeRef(CheckShape(PriorityValueExpression.ResultKind().GetShape()));
        }

        /// <summary>
        /// Analyze the output type of simulation expression, reporting an error if the argument is invalid.
        /// </summary>
        public override TypeRef ResolveSourceEntity()
        {
            return new TypeRef(RequireShape(PriorityValueExpression.RequireKind().GetShape()));
        }

        /// <summary>
        /// Compiling the expression into a script.
        /// </summary>
        public override string BuildBindScript(string prefix)
        {
            // There is a single Bind, so the priority is evaluated once and passed in as n. The
            // doubled braces are literal braces for string.Format.
            return string.Format(
                "simulation.Bind({0}, function(n) {{\n" +
                "  return simulation.Return (TranslationOptionModule.PriorityBlock(n));\n" +
                "}})", PriorityValueExpression.ToScript(prefix));
        }

        /// <summary>
        /// Compiling the expression into a code expression.
        /// </summary>
        public override ValueExpression CreateExpression()
        {
            return new PriorityCodeBuilder(this);
        }

        /// <summary>
        /// Compiling the expression into a code expression.
        /// </summary>
        public override ValueExpression CreateExpression(CD.CodeExpression[] args)
        {
            return new PriorityCodeBuilder(this, args);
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
            // This is the same owner rule as the other blocks: an IdentityBlock is returned only
            // inside a simulation context.
            if (PriorityOwner == null || !PriorityOwner.IsSimulationContext())
            {
                return new global::App.Queueing.PriorityBlock(PriorityValueExpression);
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
            return "Block.priority(" + PriorityValueExpression + ")";
        }

        /// <summary>
        /// Represents a translation helper for compilation.
        /// </summary>
        protected class PriorityCodeBuilder: CountExpressionBase, ValueExpression
        {
            public PriorityCodeBuilder(PriorityBlock expression)
            {
                // The priority operand must yield an ArgumentExpression, or the cast throws.
                this.priorityCode = (ArgumentExpression)expression.PriorityValueExpression.CreateCodeExpression();
            }

            public PriorityCodeBuilder(PriorityBlock expression,
                                       CD.CodeExpression[] args)
            {
                this.priorityCode = (ArgumentExpression)expression.PriorityValueExpression.CreateCodeExpression(args);
            }

            /// <summary>
            /// Returns the code expression.
            /// </summary>
            public virtual CD.CodeExpression CreateCode()
            {
                // The priority is always emitted as int code through CreateIntCode. Preempt and
                // queue instead pass their argument objects.
                return
                   PriorityCall.Create(priorityCode.CreateIntCode());
            }

            private readonly ArgumentExpression priorityCode;
        }

        private readonly EvalContext PriorityOwner;
        private readonly Operand PriorityValueExpression;
    }
}
