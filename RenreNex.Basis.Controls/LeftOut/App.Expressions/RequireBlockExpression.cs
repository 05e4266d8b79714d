/*
 * Wraps one operand in a node that keeps it a block. When its result kind is asked for, a
 * non-block shape is reported as the nothing shape. When its required kind is asked for, a
 * non-block shape raises a compilation error. Both translation methods rebuild the wrapper around
 * the translated operand, so the wrapper stays in place. Script text and generated code come
 * straight from the operand.
 */
using System.CodeDom;

using E = global::Expressions.ComputedExpression;
using D = global::d.CountExpressionBase;

namespace App.Expressions
{
    /// <summary>
    /// Represents the requireBlock(x) call that forces to use the core blocks when executing the computation.
    /// </summary>
    public class RequireBlockExpression : E
    {
        private readonly global::ExpressionTree.Operand Argument;

        /// <summary>
        /// Initializes an instance of the class.
        /// </summary>
        public RequireBlockExpression(global::ExpressionTree.Operand argument)
        {
            this.Argument = argument;
        }

        public override global::ExpressionTree.Operand Translate(global::ExpressionSemantics.EvalContext x)
        {
            // Returns a new wrapper rather than the translated operand alone, so the block rules
            // still apply after translation.
            return new RequireBlockExpression(Argument.Translate(x));
        }

        public override global::ExpressionTree.Operand TranslateDirect(global::ExpressionSemantics.EvalContext x)
        {
            return new RequireBlockExpression(Argument.TranslateDirect(x));
        }

        private global::ExpressionSemantics.ActionShape ToBlockShape(global::ExpressionSemantics.ActionShape x)
        {
            // If the argument's shape is not a block, ResultKind reports ComputationNothing.Shape
            // instead of failing; only RequireKind rejects it.
            if (!global::ExpressionSemantics.ActionShape.IsBlock(x)) return global::ExpressionTree.ComputationNothing.Shape; else return x;
        }

        private global::ExpressionSemantics.ActionShape RequireBlockShape(global::ExpressionSemantics.ActionShape x)
        {
            // The error is built with the operand, not this wrapper.
            if (!global::ExpressionSemantics.ActionShape.IsBlock(x)) throw new global::ExpressionCompilation.CompilationError(Argument, "The argument must be a block expression"); else return x;
        }

        public override global::ExpressionSemantics.TypeRef ResultKind()
        {
            return new global::ExpressionSemantics.TypeRef(ToBlockShape(Argument.ResultKind().GetShape()));
        }

        public override global::ExpressionSemantics.TypeRef RequireKind()
        {
            return new global::ExpressionSemantics.TypeRef(RequireBlockShape(Argument.RequireKind().GetShape()));
        }

        public override string ToScript(string x)
        {
            // Unlike ToString, no requireBlock( text is added, so script output is the bare
            // operand.
            return Argument.ToScript(x);
        }

        public override global::CodeExpressions.ValueExpression CreateCodeExpression()
        {
            return new BlockBuilder(this);
        }

        public override global::CodeExpressions.ValueExpression CreateCodeExpression(CodeExpression[] x)
        {
            // The array x is handed on unchanged to the operand's matching overload.
            return new BlockBuilder(this, x);
        }

        public override string ToString()
        {
            return "requireBlock(" + Argument + ")";
        }

        protected class BlockBuilder : D, global::CodeExpressions.ValueExpression
        {
            /// <summary>
            /// Initializes an instance of the class.
            /// </summary>
            public BlockBuilder(RequireBlockExpression x)
            {
                // The cast throws InvalidCastException if the operand's code expression is not a
                // D.
                Inner = (D)x.Argument.CreateCodeExpression();
            }

            /// <summary>
            /// Initializes an instance of the class.
            /// </summary>
            public BlockBuilder(RequireBlockExpression x, CodeExpression[] a)
            {
                Inner = (D)x.Argument.CreateCodeExpression(a);
            }

            public virtual CodeExpression BuildExpression()
            {
                // Building is delegated wholly to Inner, so the wrapper adds no code of its own.
                return Inner.BuildExpression();
            }

        }

    }

}
