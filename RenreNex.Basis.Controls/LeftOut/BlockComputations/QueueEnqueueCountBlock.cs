/*
 * Models the number of items put into a queue as integer dynamics that each compilation back end
 * can consume. Construction from an operand alone leaves the owner null, and GenerateChained
 * creates a copy whose operand is translated into a context and whose owner is that context. Both
 * type checks require a queue-shaped operand and report IntDynamics. The script path emits a bind
 * call over the operand. The code paths delegate to QueueEnqueueCountCode, directly or through
 * QueueEnqueueCountCodeBuilder, and ResolveBlock maps the expression onto
 * App.Queueing.QueueEnqueueCount.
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
    public class QueueEnqueueCountBlock: ComputationBase
    {
        #region Constructors

        /// <summary>
        /// This is an internal constructor.
        /// </summary>
        protected QueueEnqueueCountBlock(EvalContext owner,
                                         Operand queueExpression)
        {
            // The owner is the context from GenerateChained; the emit methods and the code builder
            // forward it to QueueEnqueueCountCode.
            this.EnqueueCountOwner = owner;
            this.EnqueueCountExpression = queueExpression;
        }

        /// <summary>
        /// Initializes a new expression.
        /// </summary>
        public QueueEnqueueCountBlock(Operand queueExpression)
        {
            // The owner is null here, and the emit methods and code builders get that null until a
            // bound copy is made through GenerateChained.
            this.EnqueueCountOwner = null;
            this.EnqueueCountExpression = queueExpression;
        }

        #endregion Constructors

        /// <summary>
        /// Generates the expression in the specified context.
        /// </summary>
        public override ExpressionNode Generate(EvalContext context)
        {
            // The node ignores the queue operand and returns the integer constant 0, generated in
            // the given context.
            return new StreamAndUnlinkExpressions.ReturnExpression(new TypedExpressions.IntConstantExpression(0)).Generate(context);
        }

        /// <summary>
        /// Propagating the compilation environment.
        /// </summary>
        public override ExpressionNode GenerateChained(EvalContext context)
        {
            // The translated operand and the context it was translated in are stored together in a
            // new instance; this instance keeps its own readonly fields.
            return new QueueEnqueueCountBlock(context, EnqueueCountExpression.TranslateDirect(context));
        }

        /// <summary>
        /// Analyze the output type of simulation expression.
        /// </summary>
        public override TypeRef ResolveTargetEntity()
        {
            // The lenient shape check reads ResultKind and answers TypeRef.Undefined, not an
            // error, for any operand that is not a queue.
            if (ActionShape.IsQueue(EnqueueCountExpression.ResultKind().GetShape()))
            {
                return new TypeRef(ActionShape.IntDynamics);
            }
            return TypeRef.Undefined;
        }

        /// <summary>
        /// Analyze the output type of simulation expression, reporting an error if the argument is not a queue.
        /// </summary>
        public override TypeRef ResolveSourceEntity()
        {
            // The strict shape check reads RequireKind and throws a CompilationError at the
            // operand for a non-queue; for a queue it agrees with ResolveTargetEntity on
            // IntDynamics.
            if (ActionShape.IsQueue(EnqueueCountExpression.RequireKind().GetShape()))
            {
                return new TypeRef(ActionShape.IntDynamics);
            }
            throw new CompilationError(EnqueueCountExpression, "Expected the queue entity");
        }

        /// <summary>
        /// Compiling the expression into a script.
        /// </summary>
        public override string BuildBindScript(string prefix)
        {
            // Because the braces are doubled for string.Format, an operand script of q0 gives
            // simulation.Bind(q0, function(r) { return
            // TranslationOptionModule.QueueEnqueueCountDynamicsExpression (r); }) with its line
            // breaks kept; the prefix is used only by the operand's ToScript.
            return string.Format(
                "simulation.Bind({0}, function(r) {{\n" +
                "  return TranslationOptionModule.QueueEnqueueCountDynamicsExpression (r);\n" +
                "}})", EnqueueCountExpression.ToScript(prefix));
        }

        /// <summary>
        /// Compiling the expression into a code expression.
        /// </summary>
        public override ValueExpression CreateExpression()
        {
            return new QueueEnqueueCountCodeBuilder(this);
        }

        /// <summary>
        /// Compiling the expression into a code expression.
        /// </summary>
        public override ValueExpression CreateExpression(CD.CodeExpression[] args)
        {
            return new QueueEnqueueCountCodeBuilder(this, args);
        }

        public override void EmitTypeMembers(CD.CodeTypeMemberCollection members,
                                             GenOptions options)
        {
            // Each emit step calls the QueueEnqueueCountCode method of the same name with this
            // instance's owner and operand, so generated members and statements are defined by
            // that helper.
            QueueEnqueueCountCode.EmitTypeMembers(members, options, EnqueueCountOwner, EnqueueCountExpression);
        }

        public override void EmitStatements(CD.CodeStatementCollection statements,
                                            GenOptions options)
        {
            QueueEnqueueCountCode.EmitStatements(statements, options, EnqueueCountOwner, EnqueueCountExpression);
        }

        public override void EmitStatementsAt(CD.CodeStatementCollection statements,
                                              GenOptions options,
                                              int parameterNum)
        {
            QueueEnqueueCountCode.EmitStatementsAt(statements, options, parameterNum, EnqueueCountOwner, EnqueueCountExpression);
        }

        public override void EmitDeclarations(CD.CodeStatementCollection statements,
                                              GenOptions options)
        {
            QueueEnqueueCountCode.EmitDeclarations(statements, options, EnqueueCountOwner, EnqueueCountExpression);
        }

        public override void EmitPostStatements(CD.CodeStatementCollection statements,
                                                GenOptions options)
        {
            QueueEnqueueCountCode.EmitPostStatements(statements, options, EnqueueCountOwner, EnqueueCountExpression);
        }

        /// <summary>
        /// Returns the block that this expression stands for.
        /// </summary>
        public override Operand ResolveBlock()
        {
            // Only the operand goes into the resolved block; the owner context is not passed.
            return new global::App.Queueing.QueueEnqueueCount(EnqueueCountExpression);
        }

        /// <summary>
        /// Returns the string representation of this expression.
        /// </summary>
        public override string ToString()
        {
            // For an operand that prints as x, this gives Queue.enqueueCount(x).
            return "Queue.enqueueCount(" + EnqueueCountExpression + ")";
        }

        /// <summary>
        /// Represents a translation helper for compilation.
        /// </summary>
        protected class QueueEnqueueCountCodeBuilder: ArgumentExpression, ValueExpression
        {
            /// <summary>
            /// Both constructors copy only the parent's owner context; the three Create methods
            /// below pass it to QueueEnqueueCountCode to get object, int or float code.
            /// </summary>
            public QueueEnqueueCountCodeBuilder(QueueEnqueueCountBlock expression)
            {
                this.owner = expression.EnqueueCountOwner;
            }

            public QueueEnqueueCountCodeBuilder(QueueEnqueueCountBlock expression,
                                                CD.CodeExpression[] args)
            {
                this.owner = expression.EnqueueCountOwner;
            }

            public virtual CD.CodeExpression CreateObjectCode()
            {
                return QueueEnqueueCountCode.CreateObjectCode(owner);
            }

            public virtual CD.CodeExpression CreateIntCode()
            {
                return QueueEnqueueCountCode.CreateIntCode(owner);
            }

            public virtual CD.CodeExpression CreateFloatCode()
            {
                return QueueEnqueueCountCode.CreateFloatCode(owner);
            }

            private readonly EvalContext owner;
        }

        /// <summary>
        /// Both fields are readonly and set by a constructor; a context-bound variant is a separate
        /// instance made by GenerateChained.
        /// </summary>
        private readonly EvalContext EnqueueCountOwner;
        private readonly Operand EnqueueCountExpression;
    }
}
