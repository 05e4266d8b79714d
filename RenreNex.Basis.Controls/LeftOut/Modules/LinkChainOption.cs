/*
 * Turns a strategy value into code-generation output. A node made with the public constructor has
 * no context. WithContext and CloneWithContext return a copy that holds a context and keeps the
 * same strategy. That context then goes to every c.E call made by the Emit methods and by the
 * nested builder. The strategy chooses the translation-call text, the ToString text and the
 * implementation object, and it is passed along in EmitStatements. The descriptor kind is the same
 * whatever the strategy is.
 */
namespace Modules {
    using global::System;

    public class LinkChainOption : global::CodeGeneration.OperationNode {
        /// <summary>
        /// Used by WithContext and CloneWithContext, so attaching a context makes a new node and
        /// leaves the one it was called on unchanged.
        /// </summary>
        protected LinkChainOption(global::a.CodeContext context, global::a.U strategy) {
            this.context = context;
            this.strategy = strategy;
        }

        /// <summary>
        /// The node starts with a null context, and every Emit call or builder made from it before
        /// a context is attached passes that null on.
        /// </summary>
        public LinkChainOption(global::a.U strategy) {
            this.context = null;
            this.strategy = strategy;
        }

        /// <summary>
        /// Builds a new node from the given context and this node's strategy instead of setting the
        /// field. Copies of one shared node can therefore hold different contexts without affecting
        /// each other.
        /// </summary>
        public override global::C.CodeVisitor WithContext(global::a.CodeContext context) {
            return new global::Modules.LinkChainOption(context, strategy);
        }

        /// <summary>
        /// Same body as WithContext: the current context is discarded and the strategy is kept.
        /// </summary>
        public override global::C.CodeVisitor CloneWithContext(global::a.CodeContext context) {
            return new global::Modules.LinkChainOption(context, strategy);
        }

        /// <summary>
        /// The kind is fixed here and does not vary with strategy.
        /// </summary>
        public override global::a.CodeExpressionInfo GetDescriptor() {
            return new global::a.CodeExpressionInfo(global::ExpressionSemantics.ScalarKind.aqg);
        }

        /// <summary>
        /// Returns a fresh info of the same kind as GetDescriptor.
        /// </summary>
        public override global::a.CodeExpressionInfo GetDescriptorInfo() {
            return new global::a.CodeExpressionInfo(global::ExpressionSemantics.ScalarKind.aqg);
        }

        /// <summary>
        /// The name argument is ignored, and only the strategy selects the text; for example, a.U.a
        /// yields the LIFO call. A strategy value outside the four cases, such as an undefined
        /// integer cast to a.U, throws InvalidOperationException, so a new enum member needs a case
        /// here and in ToString.
        /// </summary>
        public override string GetTranslationCall(string name) {
            switch (strategy) {
                case global::a.U.A:
                    return "TranslationOptionModule.CreateLinkChainFIFO()";
                case global::a.U.a:
                    return "TranslationOptionModule.CreateLinkChainLIFO()";
                case global::a.U.B:
                    return "TranslationOptionModule.CreateLinkChainSIRO()";
                case global::a.U.b:
                    return "TranslationOptionModule.CreateLinkChainByPriorities()";
                default:
                    throw new global::System.InvalidOperationException();
            }
        }

        /// <summary>
        /// The builder copies this node's context when it is created, so a builder made from the
        /// context-less node keeps a null context even after a copy with a context exists.
        /// </summary>
        public override global::CodeExpressions.CodeExpressionResult CreateExpressionBuilder() {
            return new global::Modules.LinkChainOption.LinkChainExpression(this);
        }

        /// <summary>
        /// Keeps the given array so that BuildExpression uses the overload that takes arguments;
        /// passing null here acts like the parameterless overload.
        /// </summary>
        public override global::CodeExpressions.CodeExpressionResult CreateExpressionBuilder(global::System.CodeDom.CodeExpression[] arguments) {
            return new global::Modules.LinkChainOption.LinkChainExpression(this, arguments);
        }

        public override void EmitMembers(global::System.CodeDom.CodeTypeMemberCollection members, global::a.CodeGenContext generationContext) {
            global::c.E.A(members, generationContext, context);
        }

        /// <summary>
        /// The only Emit call that also receives strategy; the others pass just the collection, the
        /// generation context and the stored context.
        /// </summary>
        public override void EmitStatements(global::System.CodeDom.CodeStatementCollection statements, global::a.CodeGenContext generationContext) {
            global::c.E.A(statements, generationContext, context, strategy);
        }

        /// <summary>
        /// The index is forwarded unchanged and no range check happens here.
        /// </summary>
        public override void EmitStatementsAt(global::System.CodeDom.CodeStatementCollection statements, global::a.CodeGenContext generationContext, int index) {
            global::c.E.A(statements, generationContext, index, context);
        }

        public override void EmitSetup(global::System.CodeDom.CodeStatementCollection statements, global::a.CodeGenContext generationContext) {
            global::c.E.A(statements, generationContext, context);
        }

        /// <summary>
        /// Teardown calls c.E.a, while setup calls c.E.A with the same argument types.
        /// </summary>
        public override void EmitTeardown(global::System.CodeDom.CodeStatementCollection statements, global::a.CodeGenContext generationContext) {
            global::c.E.a(statements, generationContext, context);
        }

        /// <summary>
        /// Hands the strategy to the constructed object, so that object depends on it just as the
        /// emitted text does.
        /// </summary>
        public override global::C.Expression CreateImplementation() {
            return new global::Constructors.dw(strategy);
        }

        /// <summary>
        /// Mirrors GetTranslationCall case for case, using LinkChain.create text. An unmatched
        /// strategy throws here too, so even printing a node with a bad value fails.
        /// </summary>
        public override string ToString() {
            switch (strategy) {
                case global::a.U.A:
                    return "LinkChain.createFIFO()";
                case global::a.U.a:
                    return "LinkChain.createLIFO()";
                case global::a.U.B:
                    return "LinkChain.createSIRO()";
                case global::a.U.b:
                    return "LinkChain.createByPriorities()";
                default:
                    throw new global::System.InvalidOperationException();
            }
        }

        /// <summary>
        /// Stays null until a copy is made through WithContext or CloneWithContext.
        /// </summary>
        protected global::a.CodeContext context;
        protected global::a.U strategy;

        /// <summary>
        /// Copies the owner's context into the inherited A and turns it, with optional arguments,
        /// into one CodeDom expression through c.E.
        /// </summary>
        protected class LinkChainExpression : global::d.p, global::CodeExpressions.CodeExpressionResult {
            public LinkChainExpression(global::Modules.LinkChainOption option) {
                this.A = option.context;
                arguments = null;
            }

            public LinkChainExpression(global::Modules.LinkChainOption option, global::System.CodeDom.CodeExpression[] arguments) {
                this.A = option.context;
                this.arguments = arguments;
            }

            /// <summary>
            /// Null arguments select the one-argument c.E.A. Any non-null array, even an empty one,
            /// selects the overload that takes arguments.
            /// </summary>
            public virtual global::System.CodeDom.CodeExpression BuildExpression() {
                if (arguments == null) {
                    return global::c.E.A(this.A);
                }
                return global::c.E.A(this.A, arguments);
            }

            protected global::System.CodeDom.CodeExpression[] arguments;
        }
    }
}
