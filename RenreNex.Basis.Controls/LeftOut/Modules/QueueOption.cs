/*
 * Presents a parameterless option as a code-generation node with constant translation text,
 * descriptor kind and ToString text. The context is absent on a fresh node and is supplied only by
 * building a copy through WithContext or CloneWithContext. The stored context is then forwarded to
 * c.F by the Emit methods and by QueueExpression. Setup uses c.F.a and teardown uses c.F.B, while
 * members, statements and the expression all go through A overloads.
 */
namespace Modules {
    using global::System;

    public class QueueOption : global::CodeGeneration.OperationNode {
        /// <summary>
        /// Used by the two context methods so that a context always arrives on a new node.
        /// </summary>
        protected QueueOption(global::a.CodeContext context) {
            this.context = context;
        }

        /// <summary>
        /// The context stays null, and every c.F call from this node receives null until a copy
        /// with a context is used.
        /// </summary>
        public QueueOption() {
            this.context = null;
        }

        public override global::C.CodeVisitor WithContext(global::a.CodeContext context) {
            return new global::Modules.QueueOption(context);
        }

        /// <summary>
        /// Same as WithContext: the result is independent of this node's context.
        /// </summary>
        public override global::C.CodeVisitor CloneWithContext(global::a.CodeContext context) {
            return new global::Modules.QueueOption(context);
        }

        /// <summary>
        /// The kind is constant and equals the one from GetDescriptorInfo.
        /// </summary>
        public override global::a.CodeExpressionInfo GetDescriptor() {
            return new global::a.CodeExpressionInfo(global::ExpressionSemantics.ScalarKind.aqc);
        }

        public override global::a.CodeExpressionInfo GetDescriptorInfo() {
            return new global::a.CodeExpressionInfo(global::ExpressionSemantics.ScalarKind.aqc);
        }

        /// <summary>
        /// The name parameter has no effect on the returned text.
        /// </summary>
        public override string GetTranslationCall(string name) {
            return "TranslationOptionModule.CreateQueue()";
        }

        /// <summary>
        /// The builder copies the context at creation and does not follow later copies.
        /// </summary>
        public override global::CodeExpressions.CodeExpressionResult CreateExpressionBuilder() {
            return new global::Modules.QueueOption.QueueExpression(this);
        }

        /// <summary>
        /// A null array here makes BuildExpression take the same path as the parameterless
        /// overload.
        /// </summary>
        public override global::CodeExpressions.CodeExpressionResult CreateExpressionBuilder(global::System.CodeDom.CodeExpression[] arguments) {
            return new global::Modules.QueueOption.QueueExpression(this, arguments);
        }

        public override void EmitMembers(global::System.CodeDom.CodeTypeMemberCollection members, global::a.CodeGenContext generationContext) {
            global::c.F.A(members, generationContext, context);
        }

        public override void EmitStatements(global::System.CodeDom.CodeStatementCollection statements, global::a.CodeGenContext generationContext) {
            global::c.F.A(statements, generationContext, context);
        }

        public override void EmitStatementsAt(global::System.CodeDom.CodeStatementCollection statements, global::a.CodeGenContext generationContext, int index) {
            // The index is passed through unchanged and is not checked.
            global::c.F.A(statements, generationContext, index, context);
        }

        public override void EmitSetup(global::System.CodeDom.CodeStatementCollection statements, global::a.CodeGenContext generationContext) {
            global::c.F.a(statements, generationContext, context);
        }

        public override void EmitTeardown(global::System.CodeDom.CodeStatementCollection statements, global::a.CodeGenContext generationContext) {
            // Teardown goes through B, which differs from setup's a.
            global::c.F.B(statements, generationContext, context);
        }

        /// <summary>
        /// The constructor takes no arguments, so the implementation object gets neither the
        /// context nor other state from this node.
        /// </summary>
        public override global::C.Expression CreateImplementation() {
            return new global::Constructors.H();
        }

        public override string ToString() {
            return "Queue.create()";
        }

        protected global::a.CodeContext context;

        /// <summary>
        /// Stores the owner's context in the inherited A and builds one CodeDom expression from it
        /// through c.F.
        /// </summary>
        protected class QueueExpression : global::d.r, global::CodeExpressions.CodeExpressionResult {
            public QueueExpression(global::Modules.QueueOption option) {
                this.A = option.context;
                arguments = null;
            }

            public QueueExpression(global::Modules.QueueOption option, global::System.CodeDom.CodeExpression[] arguments) {
                this.A = option.context;
                this.arguments = arguments;
            }

            /// <summary>
            /// Null arguments choose the one-argument c.F.A. An empty but non-null array still goes
            /// to the overload that takes arguments.
            /// </summary>
            public virtual global::System.CodeDom.CodeExpression BuildExpression() {
                if (arguments == null) {
                    return global::c.F.A(this.A);
                }
                return global::c.F.A(this.A, arguments);
            }

            protected global::System.CodeDom.CodeExpression[] arguments;
        }
    }
}
