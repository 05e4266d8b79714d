/*
 * Wraps an expression so that its type and constant value are seen as non-integer. Integer kinds
 * become Real, and integer constants become doubles. Forward and Backward rewrap the transformed
 * inner expression. Code generation, Describe and the transform methods go straight to the inner
 * expression, so the emitted code is the inner expression's own.
 */
using System;
using System.CodeDom;
using A;
using CodeExpressions;
using C;
using a;
using ExpressionSemantics;
using CodeDomAdapters;

namespace Simulation.Values
{
    /// <summary>
    /// Represents a non-integer value.
    /// </summary>
    public class NonIntegerValue(Expression q) : Expression
    {
        /// <summary>
        /// Copies the primary constructor parameter into a field that every member reads.
        /// </summary>
        private Expression q = q;

        public override Expression Forward(CodeContext context)
        {
            return new NonIntegerValue(q.Forward(context));
        }

        public override Expression Backward(CodeContext context)
        {
            return new NonIntegerValue(q.Backward(context));
        }

        /// <summary>
        /// Get a number value.
        /// </summary>
        public override CodeTypeInfo GetNumberValue()
        {
            // A null constant value passes through as null. An integer constant such as 3 comes
            // back as the double 3.0, and a non-integer constant is returned unchanged.
            CodeTypeInfo fv = q.GetNumberValue();

            if (fv != null)
            {
                if (!fv.IsInteger())
                {
                    return fv;
                }
                else
                {
                    return CodeTypeInfo.FromDouble((double)fv.GetInteger());
                }
            }
            else
            {
                return fv;
            }
        }

        /// <summary>
        /// Non-integer kinds are kept, integer kinds become Real through Convert, and any other
        /// kind, such as a non-numeric one, passes through unchanged.
        /// </summary>
        private ScalarKind ConvertToNonInteger(ScalarKind t)
        {
            if (ScalarKind.IsNonInteger(t))
            {
                return t;
            }
            else if (ScalarKind.IsInteger(t))
            {
                return t.Convert(ScalarKind.Real);
            }
            else
            {
                return t;
            }
        }

        /// <summary>
        /// Applies the same three cases as ConvertToNonInteger, here to the kind produced by the
        /// checked path.
        /// </summary>
        private ScalarKind ConvertCheckedToNonInteger(ScalarKind t)
        {
            if (ScalarKind.IsNonInteger(t))
            {
                return t;
            }
            else if (ScalarKind.IsInteger(t))
            {
                return t.Convert(ScalarKind.Real);
            }
            else
            {
                return t;
            }
        }

        /// <summary>
        /// Infer the type.
        /// </summary>
        public override CodeExpressionInfo GetValue()
        {
            // Only the kind is carried into the new info, so an integer inner type yields a Real
            // kind.
            return new CodeExpressionInfo(ConvertToNonInteger(q.GetValue().GetKind()));
        }

        /// <summary>
        /// Check the type.
        /// </summary>
        public override CodeExpressionInfo GetValueOrThrow()
        {
            // Errors from the inner GetValueOrThrow propagate unchanged. On success the kind is
            // converted as in GetValue.
            return new CodeExpressionInfo(ConvertCheckedToNonInteger(q.GetValueOrThrow().GetKind()));
        }

        /// <summary>
        /// Resolve the specified name.
        /// </summary>
        public override string Describe(string name)
        {
            return q.Describe(name);
        }

        /// <summary>
        /// Get the expression which represents this value.
        /// </summary>
        public override CodeExpressionResult CreateCode()
        {
            // No conversion code is added here; the non-integer view affects only type and
            // constant information.
            return q.CreateCode();
        }

        /// <summary>
        /// Get the indexed expression which represents this value.
        /// </summary>
        public override CodeExpressionResult CreateIndexed(CodeExpression[] d)
        {
            return q.CreateIndexed(d);
        }

        /// <summary>
        /// Represent this object as string.
        /// </summary>
        public override string ToString()
        {
            return "non-integer (" + q?.ToString() + ")";
        }

        /// <summary>
        /// These members pass the work to the inner expression and return its result directly,
        /// without wrapping it in a NonIntegerValue.
        /// </summary>
        public override Expression Identity(Expression e)
        {
            return q.Apply(e);
        }

        public override Expression Transform(Func<Expression, Expression> f)
        {
            return q.Apply(f);
        }

        public override Expression Transform2(Func<Expression, Expression, Expression> f, Expression e1)
        {
            return q.Transform2(f, e1);
        }

        public override Expression Transform3(Func<Expression, Expression, Expression, Expression> f, Expression e1, Expression e2)
        {
            return q.Transform3(f, e1, e2);
        }

        public override Expression Transform4(Func<Expression, Expression, Expression, Expression, Expression> f, Expression e1, Expression e2, Expression e3)
        {
            return q.Transform4(f, e1, e2, e3);
        }

        public override Expression Transform5(Func<Expression, Expression, Expression, Expression, Expression, Expression> f, Expression e1, Expression e2, Expression e3, Expression e4)
        {
            return q.Transform5(f, e1, e2, e3, e4);
        }
    }
}
