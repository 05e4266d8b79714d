/*
 * Wraps another operand and makes it count as non-integer: integer constants become doubles and
 * integer shapes become real, while anything else passes through untouched. Translation rewraps
 * the translated inner operand so that this conversion survives each translation step. Script text
 * and generated code come straight from the inner operand, so the wrapper changes only constant
 * values and the reported kinds. The Apply overloads return the inner operand's result as is,
 * without wrapping it again.
 */
using System;
using System.CodeDom;

namespace Expressions
{
	public class NonIntegerExpression : global::ExpressionTree.Operand
	{
        private global::ExpressionTree.Operand inner;
        public NonIntegerExpression(global::ExpressionTree.Operand operand) {
            
            inner = operand;
            
        }
        
        /// <summary>
        /// Rewraps the result so that the integer-to-real conversion still applies after
        /// translation; TranslateDirect below does the same.
        /// </summary>
        public override global::ExpressionTree.Operand Translate(global::ExpressionSemantics.EvalContext context) {
            return new NonIntegerExpression(inner.Translate(context));
        }
        
        public override global::ExpressionTree.Operand TranslateDirect(global::ExpressionSemantics.EvalContext context) {
            return new NonIntegerExpression(inner.TranslateDirect(context));
        }
        
        /// <summary>
        /// A null result (no constant) and a non-integer constant are both returned unchanged.
        /// </summary>
        public override global::ExpressionSemantics.ExpressionInfo ToConstant() {
            global::ExpressionSemantics.ExpressionInfo info = inner.ToConstant();
            if (info != null) {
                if (!info.IsInteger()) {
                    return info;
                } else {
                    // An integer constant 3 comes back as the double 3.0, built from GetInteger
                    // through FromDouble.
                    return (global::ExpressionSemantics.ExpressionInfo.FromDouble(info.GetInteger()));
                }
            } else {
                return info;
            }
        }
        
        /// <summary>
        /// A real shape is kept, an integer shape is swapped for Real through Replace, and any
        /// other shape is returned as it came.
        /// </summary>
        private global::ExpressionSemantics.ActionShape NormalizeLeft(global::ExpressionSemantics.ActionShape shape) {
            if (global::ExpressionSemantics.ActionShape.IsReal(shape)) {
                return shape;
            } else {
                if (global::ExpressionSemantics.ActionShape.IsInteger(shape)) {
                    return shape.Replace(global::ExpressionSemantics.ActionShape.Real);
                } else {
                    return shape;
                }
            }
        }
        
        /// <summary>
        /// Applies the same rule as NormalizeLeft, but to the required kind rather than the result
        /// kind.
        /// </summary>
        private global::ExpressionSemantics.ActionShape NormalizeRight(global::ExpressionSemantics.ActionShape shape) {
            if (global::ExpressionSemantics.ActionShape.IsReal(shape)) {
                return shape;
            } else {
                if (global::ExpressionSemantics.ActionShape.IsInteger(shape)) {
                    return shape.Replace(global::ExpressionSemantics.ActionShape.Real);
                } else {
                    return shape;
                }
            }
        }
        
        /// <summary>
        /// Reports the inner operand's result kind with integer promoted to real, so a caller sees
        /// real where the inner operand reports integer.
        /// </summary>
        public override global::ExpressionSemantics.TypeRef ResultKind() {
            return new global::ExpressionSemantics.TypeRef(NormalizeLeft(inner.ResultKind().GetShape()));
        }
        
        /// <summary>
        /// Does the same promotion for the kind the inner operand requires.
        /// </summary>
        public override global::ExpressionSemantics.TypeRef RequireKind() {
            return new global::ExpressionSemantics.TypeRef(NormalizeRight(inner.RequireKind().GetShape()));
        }
        
        /// <summary>
        /// Delegates to the inner operand, so no conversion shows up in script output.
        /// </summary>
        public override String ToScript(String text) {
            return inner.ToScript(text);
        }
        
        /// <summary>
        /// Code generation is left entirely to the inner operand, for both this overload and the
        /// one taking arguments.
        /// </summary>
        public override global::CodeExpressions.ValueExpression CreateCodeExpression() {
            return inner.CreateCodeExpression();
        }
        
        public override global::CodeExpressions.ValueExpression CreateCodeExpression(CodeExpression[] args) {
            return inner.CreateCodeExpression(args);
        }
        
        public override string ToString() {
            return ("non-integer (" + inner + ")");
        }
		
		 /// <summary>
		 /// Every Apply overload forwards its arguments to the inner operand and returns that
		 /// result directly, so the returned operand is not wrapped in a NonIntegerExpression.
		 /// </summary>
		 public override global::ExpressionTree.Operand Apply(global::ExpressionTree.Operand operand)
		{ return (this.inner.Apply(operand)); }

		 public override global::ExpressionTree.Operand Apply(Func<global::ExpressionTree.Operand, global::ExpressionTree.Operand> ba)
		{ return (this.inner.Apply(ba)); }

		 public override global::ExpressionTree.Operand Apply(Func<global::ExpressionTree.Operand, global::ExpressionTree.Operand, global::ExpressionTree.Operand> ba, global::ExpressionTree.Operand bb)
		{ return (this.inner.Apply(ba, bb)); }

		 public override global::ExpressionTree.Operand Apply(Func<global::ExpressionTree.Operand, global::ExpressionTree.Operand, global::ExpressionTree.Operand, global::ExpressionTree.Operand> ba, global::ExpressionTree.Operand bb, global::ExpressionTree.Operand bc)
		{ return (this.inner.Apply(ba, bb, bc)); }

		 public override global::ExpressionTree.Operand Apply(Func<global::ExpressionTree.Operand, global::ExpressionTree.Operand, global::ExpressionTree.Operand, global::ExpressionTree.Operand, global::ExpressionTree.Operand> ba, global::ExpressionTree.Operand bb, global::ExpressionTree.Operand bc, global::ExpressionTree.Operand bd)
		{ return (this.inner.Apply(ba, bb, bc, bd)); }

		 public override global::ExpressionTree.Operand Apply(Func<global::ExpressionTree.Operand, global::ExpressionTree.Operand, global::ExpressionTree.Operand, global::ExpressionTree.Operand, global::ExpressionTree.Operand, global::ExpressionTree.Operand> ba, global::ExpressionTree.Operand bb, global::ExpressionTree.Operand bc, global::ExpressionTree.Operand bd, global::ExpressionTree.Operand be)
		{ return (this.inner.Apply(ba, bb, bc, bd, be)); }
	}
}
