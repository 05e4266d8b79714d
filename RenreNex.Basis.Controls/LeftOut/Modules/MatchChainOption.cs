/*
 * Presents a parameterless option as a code-generation node whose text and descriptor kind are
 * fixed. A node starts without a context. WithContext and CloneWithContext build a new node
 * holding one, and that context then goes to every c.e call from the Emit methods and from
 * MatchChainExpression. Setup, statement emission and teardown each go through a different c.e
 * member (a, A and B). Members and statements use A overloads that differ in collection type.
 */
namespace Modules {
    using global::System;

    public class MatchChainOption : global::CodeGeneration.OperationNode {
        /// <summary>
        /// Reached through WithContext and CloneWithContext, which make a copy rather than changing
        /// the node they are called on.
        /// </summary>
        protected MatchChainOption(global::a.CodeContext context) {
            this.context = context;
        }

        /// <summary>
        /// The context starts null and is forwarded as null to c.e if no context is attached first.
        /// </summary>
        public MatchChainOption() {
            this.context = null;
        }

        public override global::C.CodeVisitor WithContext(global::a.CodeContext context) {
            return new global::Modules.MatchChainOption(context);
        }

        /// <summary>
        /// Identical to WithContext, and both ignore this node's current context.
        /// </summary>
        public override global::C.CodeVisitor CloneWithContext(global::a.CodeContext context) {
            return new global::Modules.MatchChainOption(context);
        }

        /// <summary>
        /// The kind is constant, so every MatchChainOption describes itself the same way.
        /// </summary>
        public override global::a.CodeExpressionInfo GetDescriptor() {
            return new global::a.CodeExpressionInfo(global::ExpressionSemantics.ScalarKind.aqf);
        }

        public override global::a.CodeExpressionInfo GetDescriptorInfo() {
            return new global::a.CodeExpressionInfo(global::ExpressionSemantics.ScalarKind.aqf);
        }

        /// <summary>
        /// Returns the same text for any name, null included.
        /// </summary>
        public override string GetTranslationCall(string name) {
            return "TranslationOptionModule.CreateMatchChain()";
        }

        /// <summary>
        /// The builder copies the context now, so a later copy with another context does not reach
        /// it.
        /// </summary>
        public override global::CodeExpressions.CodeExpressionResult CreateExpressionBuilder() {
            return new global::Modules.MatchChainOption.MatchChainExpression(this);
        }

        public override global::CodeExpressions.CodeExpressionResult CreateExpressionBuilder(global::System.CodeDom.CodeExpression[] arguments) {
            return new global::Modules.MatchChainOption.MatchChainExpression(this, arguments);
        }

        public override void EmitMembers(global::System.CodeDom.CodeTypeMemberCollection members, global::a.CodeGenContext generationContext) {
            global::c.e.A(members, generationContext, context);
        }

        public override void EmitStatements(global::System.CodeDom.CodeStatementCollection statements, global::a.CodeGenContext generationContext) {
            global::c.e.A(statements, generationContext, context);
        }

        /// <summary>
        /// The index is forwarded unchanged, without a check.
        /// </summary>
        public override void EmitStatementsAt(global::System.CodeDom.CodeStatementCollection statements, global::a.CodeGenContext generationContext, int index) {
            global::c.e.A(statements, generationContext, index, context);
        }

        public override void EmitSetup(global::System.CodeDom.CodeStatementCollection statements, global::a.CodeGenContext generationContext) {
            global::c.e.a(statements, generationContext, context);
        }

        /// <summary>
        /// Teardown uses B, while EmitStatements uses A and EmitSetup uses a.
        /// </summary>
        public override void EmitTeardown(global::System.CodeDom.CodeStatementCollection statements, global::a.CodeGenContext generationContext) {
            global::c.e.B(statements, generationContext, context);
        }

        public override global::C.Expression CreateImplementation() {
            return new global::Constructors.dx();
        }

        /// <summary>
        /// Fixed text: unlike LinkChainOption, there is no value here that can make it throw.
        /// </summary>
        public override string ToString() {
            return "MatchChain.create()";
        }

        protected global::a.CodeContext context;

        protected class MatchChainExpression : global::d.Q, global::CodeExpressions.CodeExpressionResult {
            public MatchChainExpression(global::Modules.MatchChainOption option) {
                this.A = option.context;
                arguments = null;
            }

            public MatchChainExpression(global::Modules.MatchChainOption option, global::System.CodeDom.CodeExpression[] arguments) {
                this.A = option.context;
                this.arguments = arguments;
            }

            /// <summary>
            /// Null arguments pick the one-argument c.e.A. Any non-null array, even an empty one,
            /// picks the overload that takes arguments.
            /// </summary>
            public virtual global::System.CodeDom.CodeExpression BuildExpression() {
                if (arguments == null) {
                    return global::c.e.A(this.A);
                }
                return global::c.e.A(this.A, arguments);
            }

            protected global::System.CodeDom.CodeExpression[] arguments;
        }
    }
}
