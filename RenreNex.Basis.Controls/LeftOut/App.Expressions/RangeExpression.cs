/*
 * Represents a range a..b whose two ends are translated into a ComputationDescriptor context. That
 * context is added to the unit's nested list and returned inside a wrapper. Eager and lazy
 * translation differ only in using Create versus CreateLazy.
 */
using System;

namespace App.Expressions
{
	/// <summary>
	/// Represents a range function f, a..b.
	/// </summary>
	/// <remarks>
	/// range (f, g).
	/// </remarks>
	public class RangeExpression : global::Expressions.ExpressionTranslator
	{
		private global::ExpressionTree.Operand fun1;
		private global::ExpressionTree.Operand fun2;

		#pragma warning disable 1591
		public RangeExpression(global::ExpressionTree.Operand fun1, global::ExpressionTree.Operand fun2)
		{
			this.fun1 = fun1;
			this.fun2 = fun2;
		}
		#pragma warning restore 1591
        
        public override global::ExpressionTree.Operand Translate(global::ExpressionSemantics.EvalContext u) {
            global::B.ComputationDescriptor sh = global::B.ComputationDescriptor.Create(u, fun1, fun2);
            u.Nested().Add(sh.Context());
            return new ExpressionWrapper(sh.Context());
        }

        public override global::ExpressionTree.Operand TranslateDirect(global::ExpressionSemantics.EvalContext u) {
            global::B.ComputationDescriptor sh = global::B.ComputationDescriptor.CreateLazy(u, fun1, fun2);
            u.Nested().Add(sh.Context());
            return new ExpressionWrapper(sh.Context());
        }

        public override string ToString()
        {
            return fun1 + " .. " + fun2;
        }

        /// <summary>
        /// Two ranges are equal when their ends are equal pairwise. Comparison with any other
        /// object falls back to base.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
        	RangeExpression x = obj as RangeExpression;
        	if (x != null) {
	            return fun1.Equals(x.fun1) && fun2.Equals(x.fun2);
        	} else {
        		return base.Equals(obj);
        	}
        }

        public override int GetHashCode()
        {
            // XOR gives equal ranges the same hash. Note that a..b and b..a also share a hash even
            // though they compare unequal.
            return fun1.GetHashCode() ^ fun2.GetHashCode();
        }
    }

}
