/*
 * Gives ExpressionNode subclasses a base in which every generation, description, type-resolution,
 * binding and CodeDom emission override shown throws NotSupportedException. A derived type
 * overrides only the members it can honour, and any call that reaches one left here fails at once
 * instead of producing partial output. The class holds no state, so its calls need no order.
 */
namespace Translation
{
    using System;
    using ExpressionSemantics;
    using CodeExpressions;
    using ExpressionTree;
    using CD = System.CodeDom;

    /// <summary>
    /// Represents a base expression that supports none of the translation operations.
    /// </summary>
    public abstract class BlockTranslatorBase: ExpressionNode
    {
        /// <summary>
        /// This is an internal constructor.
        /// </summary>
        protected BlockTranslatorBase()
        {
        }

        /// <summary>
        /// Both Generate and GenerateChained throw before reading context, so even a null context
        /// yields NotSupportedException rather than an argument error.
        /// </summary>
        public override ExpressionNode Generate(EvalContext context)
        {
            throw new NotSupportedException();
        }

        public override ExpressionNode GenerateChained(EvalContext context)
        {
            throw new NotSupportedException();
        }

        public override ExpressionInfo DescribeExpression()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Target and source resolution both throw, so callers never get a null TypeRef from this
        /// class.
        /// </summary>
        public override TypeRef ResolveTargetEntity()
        {
            throw new NotSupportedException();
        }

        public override TypeRef ResolveSourceEntity()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The prefix is never read, so no script text is built, even for an empty or null prefix.
        /// </summary>
        public override string BuildBindScript(string prefix)
        {
            throw new NotSupportedException();
        }

        public override ValueExpression CreateExpression()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The args array is never read, so an empty array and null fail the same way.
        /// </summary>
        public override ValueExpression CreateExpression(CD.CodeExpression[] args)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Nothing is added to members before the throw, so the caller's collection is left as it
        /// was.
        /// </summary>
        public override void EmitTypeMembers(CD.CodeTypeMemberCollection members,
                                             GenOptions options)
        {
            throw new NotSupportedException();
        }

        public override void EmitStatements(CD.CodeStatementCollection statements,
                                            GenOptions options)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// parameterNum is not checked, so any value, negative included, ends in the same
        /// exception.
        /// </summary>
        public override void EmitStatementsAt(CD.CodeStatementCollection statements,
                                              GenOptions options,
                                              int parameterNum)
        {
            throw new NotSupportedException();
        }

        public override void EmitDeclarations(CD.CodeStatementCollection statements,
                                              GenOptions options)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// As with the other emitters, statements is left untouched when the exception is thrown.
        /// </summary>
        public override void EmitPostStatements(CD.CodeStatementCollection statements,
                                                GenOptions options)
        {
            throw new NotSupportedException();
        }
    }
}
