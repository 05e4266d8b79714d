/*
 * Models a queue's current content as integer dynamics in a form each compilation back end can
 * use. An instance is first built with only the queue operand and no owner. GenerateChained then
 * makes a copy whose operand is translated into a given context and whose owner is that context.
 * Type checks accept only queue-shaped operands, and the script path wraps the operand in a bind
 * call. The code paths pass owner and operand to the QueueContentCode helpers or to a
 * QueueContentCodeBuilder, and ResolveBlock maps the expression onto the App.Queueing.QueueContent
 * block.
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
    public class QueueContentBlock: ComputationBase
    {
        #region Constructors

        /// <summary>
        /// This is an internal constructor.
        /// </summary>
        protected QueueContentBlock(EvalContext owner,
                                    Operand queueExpression)
        {
            // The context stored here is the one GenerateChained was called with; the emit methods
            // and the code builder pass it on to QueueContentCode.
            this.QueueContentOwner = owner;
            this.QueueContentExpression = queueExpression;
        }

        /// <summary>
        /// Initializes a new expression.
        /// </summary>
        public QueueContentBlock(Operand queueExpression)
        {
            // The owner stays null until GenerateChained produces a bound copy, and that null is
            // what the emit methods and code builders receive.
            this.QueueContentOwner = null;
            this.QueueContentExpression = queueExpression;
        }

        #endregion Constructors

        /// <summary>
        /// Generates the expression in the specified context.
        /// </summary>
        public override ExpressionNode Generate(EvalContext context)
        {
            // The result does not depend on the queue operand: it is a return of the integer
            // constant 0, generated in the given context.
            return new StreamAndUnlinkExpressions.ReturnExpression(new TypedExpressions.IntConstantExpression(0)).Generate(context);
        }

        /// <summary>
        /// Propagating the compilation environment.
        /// </summary>
        public override ExpressionNode GenerateChained(EvalContext context)
        {
            // The operand is translated before construction, so the new instance holds the
            // translated operand together with the context it was translated in; both fields are
            // readonly, so this instance is left as it was.
            return new QueueContentBlock(context, QueueContentExpression.TranslateDirect(context));
        }

        /// <summary>
        /// Analyze the output type of simulation expression.
        /// </summary>
        public override TypeRef ResolveTargetEntity()
        {
            // This is the lenient check: it reads the operand's ResultKind shape and gives
            // TypeRef.Undefined instead of an error when that shape is not a queue.
            if (ActionShape.IsQueue(QueueContentExpression.ResultKind().GetShape()))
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
            // This is the strict form of ResolveTargetEntity: it asks the operand through
            // RequireKind and throws a CompilationError pointing at the operand when the shape is
            // not a queue; on success both methods give the same IntDynamics type.
            if (ActionShape.IsQueue(QueueContentExpression.RequireKind().GetShape()))
            {
                return new TypeRef(ActionShape.IntDynamics);
            }
            throw new CompilationError(QueueContentExpression, "Expected the queue entity");
        }

        /// <summary>
        /// Compiling the expression into a script.
        /// </summary>
        public override string BuildBindScript(string prefix)
        {
            // Doubled braces are format escapes, so an operand script of q0 gives
            // simulation.Bind(q0, function(r) { return
            // TranslationOptionModule.QueueContentDynamicsExpression (r); }) with its line breaks
            // kept; the prefix goes only to the operand's ToScript.
            return string.Format(
                "simulation.Bind({0}, function(r) {{\n" +
                "  return TranslationOptionModule.QueueContentDynamicsExpression (r);\n" +
                "}})", QueueContentExpression.ToScript(prefix));
        }

        /// <summary>
        /// Compiling the expression into a code expression.
        /// </summary>
        public override ValueExpression CreateExpression()
        {
            return new QueueContentCodeBuilder(this);
        }

        /// <summary>
        /// Compiling the expression into a code expression.
        /// </summary>
        public override ValueExpression CreateExpression(CD.CodeExpression[] args)
        {
            return new QueueContentCodeBuilder(this, args);
        }

        public override void EmitTypeMembers(CD.CodeTypeMemberCollection members,
                                             GenOptions options)
        {
            // Each emit step forwards to the QueueContentCode method of the same name with this
            // instance's owner and operand, so every generated member and statement comes from
            // that helper.
            QueueContentCode.EmitTypeMembers(members, options, QueueContentOwner, QueueContentExpression);
        }

        public override void EmitStatements(CD.CodeStatementCollection statements,
                                            GenOptions options)
        {
            QueueContentCode.EmitStatements(statements, options, QueueContentOwner, QueueContentExpression);
        }

        public override void EmitStatementsAt(CD.CodeStatementCollection statements,
                                              GenOptions options,
                                              int parameterNum)
        {
            QueueContentCode.EmitStatementsAt(statements, options, parameterNum, QueueContentOwner, QueueContentExpression);
        }

        public override void EmitDeclarations(CD.CodeStatementCollection statements,
                                              GenOptions options)
        {
            QueueContentCode.EmitDeclarations(statements, options, QueueContentOwner, QueueContentExpression);
        }

        public override void EmitPostStatements(CD.CodeStatementCollection statements,
                                                GenOptions options)
        {
            QueueContentCode.EmitPostStatements(statements, options, QueueContentOwner, QueueContentExpression);
        }

        /// <summary>
        /// Returns the block that this expression stands for.
        /// </summary>
        public override Operand ResolveBlock()
        {
            // Unlike the emit methods, this builds the block from the operand alone; the owner
            // context is not passed.
            return new global::App.Queueing.QueueContent(QueueContentExpression);
        }

        /// <summary>
        /// Returns the string representation of this expression.
        /// </summary>
        public override string ToString()
        {
            // Gives the source form, for example Queue.content(x) when the operand prints as x.
            return "Queue.content(" + QueueContentExpression + ")";
        }

        /// <summary>
        /// Represents a translation helper for compilation.
        /// </summary>
        protected class QueueContentCodeBuilder: ArgumentExpression, ValueExpression
        {
            /// <summary>
            /// Both constructors copy only the parent's owner context; the Create methods below use
            /// it to ask QueueContentCode for object, int or float code.
            /// </summary>
            public QueueContentCodeBuilder(QueueContentBlock expression)
            {
                this.owner = expression.QueueContentOwner;
            }

            public QueueContentCodeBuilder(QueueContentBlock expression,
                                           CD.CodeExpression[] args)
            {
                this.owner = expression.QueueContentOwner;
            }

            public virtual CD.CodeExpression CreateObjectCode()
            {
                return QueueContentCode.CreateObjectCode(owner);
            }

            public virtual CD.CodeExpression CreateIntCode()
            {
                return QueueContentCode.CreateIntCode(owner);
            }

            public virtual CD.CodeExpression CreateFloatCode()
            {
                return QueueContentCode.CreateFloatCode(owner);
            }

            private readonly EvalContext owner;
        }

        /// <summary>
        /// Neither field changes after construction; a rebound instance comes from GenerateChained
        /// instead.
        /// </summary>
        private readonly EvalContext QueueContentOwner;
        private readonly Operand QueueContentExpression;
    }
}
