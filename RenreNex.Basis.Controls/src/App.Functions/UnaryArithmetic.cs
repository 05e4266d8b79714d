/*
 * Models a one-operand arithmetic or math-function term selected by a Symbol value. It renders the
 * term as plain text, as a script string with one simulation.Bind call, and as C# CodeDom
 * expressions. Derivative and Gradient rebuild the term around the transformed operand, while
 * Simplify and Normalize check its type, leniently or by throwing. The nested UnaryCodeGenerator
 * asks the operand for its own generator and renders it in integer form through RenderNegated or
 * in double form through Render5. Value3 is handled apart from the rest: its result mask is
 * replaced with a sized one, and its double rendering depends on whether the operand simplifies to
 * a sized type.
 */
using System;
using System.CodeDom;

using Core;
using ModelGraph;
using Model;
using CodeDomAdapters;
using CacheMetricExpressions;
using App.Streams;

namespace App.Functions
{
    /// <summary>
    /// Represents an applied unary operator translation.
    /// </summary>
	public class UnaryArithmetic: ActionBase
	{
        /// <summary>
        /// Creates a new unary operator translation.
        /// </summary>
		public UnaryArithmetic(Symbol uop, Expression t)
		{
            // Operator and operand are stored as given; an operator outside Value0 to Value15 is
            // only rejected when a switch over it reaches its default branch.
            this.uop     = uop;
            this.operand = t;
		}

        Symbol uop;
        Expression operand;

        /// <summary>
        /// Bind the translation to the specified unit.
        /// </summary>
        public override Expression Derivative(DataUnit unit)
        {
            // Wraps the operand's derivative in a new term with the same operator, leaving this
            // instance as it was.
            return new UnaryArithmetic(
                this.uop,
                this.operand.Derivative(unit));
        }

        /// <summary>
        /// Bind the translation to the specified unit.
        /// </summary>
        public override Expression Gradient(DataUnit unit)
        {
            // Gradient counterpart of Derivative; only the operand is transformed.
            return new UnaryArithmetic(
                this.uop,
                this.operand.Gradient(unit));
        }
        
        #region Type Checking
        
        /// <summary>
        /// Value0 and Value1 are the two operators that RenderNegated keeps in integer form, and
        /// they start from SizedNested. Every other operator starts from OptionalNested.
        /// </summary>
        TypeMask GetResultMask()
        {
            if (this.uop == Symbol.Value0 || this.uop == Symbol.Value1)
            {
                return TypeMask.SizedNested;
            }

            return TypeMask.OptionalNested;
        }

        /// <summary>
        /// Simplifies the operand again on every call and asks only whether its options are sized.
        /// Render5 uses the answer to choose between truncating a double and reusing the operand's
        /// integer rendering.
        /// </summary>
        bool IsArgumentSized()
        {
            return TypeMask.IsSized(this.operand.Simplify().Options());
        }
        
        /// <summary>
        /// The starting mask is intersected with the operand's mask, and a failed IsOptional test
        /// returns CounterDefaults.Invalid. For Value3 the result is then replaced rather than
        /// narrowed: Sized when the intersection is not nested, SizedNested when it is. So Value3
        /// always reports a sized result, whatever the operand was.
        /// </summary>
        TypeMask CheckType(TypeMask argumentMask)
        {
            TypeMask mask = this.GetResultMask();

            mask = mask.Intersect(argumentMask);

            if (!TypeMask.IsOptional(mask))
            {
                return CounterDefaults.Invalid;
            }

            if (this.uop == Symbol.Value3)
            {
                if (!TypeMask.IsNested(mask))
                {
                    return TypeMask.Sized;
                }

                return TypeMask.SizedNested;
            }

            return mask;
        }

        /// <summary>
        /// Same steps as CheckType, except that a failed IsOptional test throws
        /// InvalidTermException instead of returning CounterDefaults.Invalid.
        /// </summary>
        TypeMask CheckTypeStrict(TypeMask argumentMask)
        {
            TypeMask mask = this.GetResultMask();

            mask = mask.Intersect(argumentMask);

            if (!TypeMask.IsOptional(mask))
            {
                throw new InvalidTermException(this, "The argument must be a scalar expression");
            }

            if (this.uop == Symbol.Value3)
            {
                if (!TypeMask.IsNested(mask))
                {
                    return TypeMask.Sized;
                }

                return TypeMask.SizedNested;
            }

            return mask;
        }
        
        #endregion Type Checking

        /// <summary>
        /// Only the operand's option mask feeds the check, so the Marker carries the derived mask
        /// alone.
        /// </summary>
        public override Marker Simplify()
        {
            Marker marker = this.operand.Simplify();

            return new Marker(this.CheckType(marker.Options()));
        }

        /// <summary>
        /// The operand is normalized before this term is checked, so the operand's own errors are
        /// raised first.
        /// </summary>
        public override Marker Normalize()
        {
            Marker marker = this.operand.Normalize();

            return new Marker(this.CheckTypeStrict(marker.Options()));
        }

        /// <summary>
        /// Binds the operand's value to a and wraps the operator call around it; the doubled braces
        /// are format escapes. For Value0 with an operand described as x the text is
        /// simulation.Bind(x, function(a) { return
        /// simulation.Return(TranslationOptionModule.Neg(a)); }).
        /// </summary>
        public override String Describe(String prefix)
        {
            return String.Format(
                "simulation.Bind({0}, function(a) {{ return {1}; }})",
                this.operand.Describe(prefix),
                this.GetOperationCode());
        }

        /// <summary>
        /// Each Symbol value from Value0 to Value15 maps to exactly one script call on a; any other
        /// value throws InvalidOperationException.
        /// </summary>
        String GetOperationCode()
        {
            switch (this.uop)
            {
                case Symbol.Value0:
                    return "simulation.Return(TranslationOptionModule.Neg(a))";

                case Symbol.Value1:
                    return "simulation.Return(TranslationOptionModule.Abs(a))";

                case Symbol.Value2:
                    return "simulation.Return(TranslationOptionModule.Sqrt(a))";

                case Symbol.Value3:
                    return "simulation.Return(TranslationOptionModule.Truncate(a))";

                case Symbol.Value4:
                    return "simulation.Return(TranslationOptionModule.Round(a))";

                case Symbol.Value5:
                    return "simulation.Return(TranslationOptionModule.Exp(a))";

                case Symbol.Value6:
                    return "simulation.Return(TranslationOptionModule.Log(a))";

                case Symbol.Value7:
                    return "simulation.Return(TranslationOptionModule.Sin(a))";

                case Symbol.Value8:
                    return "simulation.Return(TranslationOptionModule.Cos(a))";

                case Symbol.Value9:
                    return "simulation.Return(TranslationOptionModule.Tan(a))";

                case Symbol.Value10:
                    return "simulation.Return(TranslationOptionModule.Asin(a))";

                case Symbol.Value11:
                    return "simulation.Return(TranslationOptionModule.Acos(a))";

                case Symbol.Value12:
                    return "simulation.Return(TranslationOptionModule.Atan(a))";

                case Symbol.Value13:
                    return "simulation.Return(TranslationOptionModule.Sinh(a))";

                case Symbol.Value14:
                    return "simulation.Return(TranslationOptionModule.Cosh(a))";

                case Symbol.Value15:
                    return "simulation.Return(TranslationOptionModule.Tanh(a))";

                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Represent the translation in the C# code.
        /// </summary>
        public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
        {
            // No operand generator is built here; the generator creates one each time it renders.
            return new UnaryCodeGenerator(this, types);
        }

        /// <summary>
        /// Represent the translation in the C# code.
        /// </summary>
        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] codes)
        {
            // The index codes are kept by the generator and handed to the operand's
            // CreateIndexedExpression at render time.
            return new UnaryCodeGenerator(this, types, codes);
        }

        /// <summary>
        /// Represents a C# code.
        /// </summary>
        protected class UnaryCodeGenerator : IRoundOperator, ICodeGenerator
        {
            /// <summary>
            /// Creates a C# code.
            /// </summary>
            public UnaryCodeGenerator(UnaryArithmetic translation, SimulationCodeTypes types) :
                this(translation, types, null)
            {
            }

            /// <summary>
            /// Creates a C# code.
            /// </summary>
            public UnaryCodeGenerator(UnaryArithmetic translation, SimulationCodeTypes types, CodeExpression[] codes)
            {
                this.translation = translation;
                this.argumentCodes = codes;
            }

            UnaryArithmetic translation;
            CodeExpression[] argumentCodes;

            /// <summary>
            /// A null code array selects plain CreateExpression; otherwise the operand is indexed
            /// with the stored codes. A new generator is made on every call.
            /// </summary>
            ICodeGenerator GetArgumentCode(SimulationCodeTypes types)
            {
                if (argumentCodes == null)
                {
                    return translation.operand.CreateExpression(types);
                }
                else
                {
                    return translation.operand.CreateIndexedExpression(types, argumentCodes);
                }
            }

            /// <summary>
            /// The boolean form is the double rendering passed through ConvertHelper.ToBoolean.
            /// </summary>
            public virtual CodeExpression RenderAlt(SimulationCodeTypes types)
            {
                return ConvertHelper.ToBoolean(this.Render5(types));
            }

            /// <summary>
            /// Integer rendering. Value0 emits 0 - x with an int zero, and Value1 emits Math.Abs
            /// around the operand's own integer rendering, so both stay in integer form. Every
            /// other operator is rendered as a double and converted with ConvertHelper.ToInt32.
            /// </summary>
            public virtual CodeExpression RenderNegated(SimulationCodeTypes types)
            {
                if (translation.uop == Symbol.Value0)
                {
                    CodePrimitiveExpression zero = new CodePrimitiveExpression(0);
                    CodeExpression argument = ((IRoundOperator)this.GetArgumentCode(types)).RenderNegated(types);

                    return new CodeBinaryOperatorExpression(zero, CodeBinaryOperatorType.Subtract, argument);
                }

                if (translation.uop == Symbol.Value1)
                {
                    CodeTypeReferenceExpression math = new CodeTypeReferenceExpression(typeof(Math));
                    CodeExpression argument = ((IRoundOperator)this.GetArgumentCode(types)).RenderNegated(types);

                    return new CodeMethodInvokeExpression(math, "Abs", argument);
                }

                return ConvertHelper.ToInt32(this.Render5(types));
            }

            /// <summary>
            /// Double rendering. Negation is built as 0d - x; the double zero makes the subtraction
            /// run in floating point, so for x = 2.5 it gives -2.5. Every other operator becomes a
            /// call on System.Math with the operand's double rendering.
            /// </summary>
            public virtual CodeExpression Render5(SimulationCodeTypes types)
            {
                if (translation.uop == Symbol.Value0)
                {
                    CodePrimitiveExpression zero = new CodePrimitiveExpression(0d);
                    CodeExpression negated = ((IRoundOperator)this.GetArgumentCode(types)).Render5(types);

                    return new CodeBinaryOperatorExpression(zero, CodeBinaryOperatorType.Subtract, negated);
                }

                CodeExpression math = new CodeTypeReferenceExpression(typeof(Math));
                // The operand is rendered once here and shared by every branch below except the
                // sized Value3 case, which asks a new generator for its integer form.
                CodeExpression argument = ((IRoundOperator)this.GetArgumentCode(types)).Render5(types);

                switch (translation.uop)
                {
                    case Symbol.Value1:
                        return new CodeMethodInvokeExpression(math, "Abs", argument);

                    case Symbol.Value2:
                        // Math.Sqrt of a negative value yields NaN in the generated code instead
                        // of raising an error.
                        return new CodeMethodInvokeExpression(math, "Sqrt", argument);

                    case Symbol.Value3:
                        // A non-sized argument is truncated as a double, so -2.5 becomes -2;
                        // truncation toward zero decides negative values.
                        if (!translation.IsArgumentSized())
                        {
                            return new CodeMethodInvokeExpression(math, "Truncate", ConvertHelper.ToDouble(argument));
                        }

                        // When the operand simplifies to a sized type, truncation emits the
                        // operand's integer rendering from RenderNegated and makes no Math call.
                        return ((IRoundOperator)this.GetArgumentCode(types)).RenderNegated(types);

                    case Symbol.Value4:
                        // The operand is converted to double before Math.Round. By default
                        // Math.Round rounds midpoints to the nearest even number, so 2.5 gives 2
                        // and 3.5 gives 4.
                        return new CodeMethodInvokeExpression(math, "Round", ConvertHelper.ToDouble(argument));

                    case Symbol.Value5:
                        return new CodeMethodInvokeExpression(math, "Exp", argument);

                    case Symbol.Value6:
                        // One-argument Math.Log is the natural logarithm. Log of 0 gives negative
                        // infinity and log of a negative value gives NaN, with no exception.
                        return new CodeMethodInvokeExpression(math, "Log", argument);

                    case Symbol.Value7:
                        return new CodeMethodInvokeExpression(math, "Sin", argument);

                    case Symbol.Value8:
                        return new CodeMethodInvokeExpression(math, "Cos", argument);

                    case Symbol.Value9:
                        return new CodeMethodInvokeExpression(math, "Tan", argument);

                    case Symbol.Value10:
                        return new CodeMethodInvokeExpression(math, "Asin", argument);

                    case Symbol.Value11:
                        return new CodeMethodInvokeExpression(math, "Acos", argument);

                    case Symbol.Value12:
                        return new CodeMethodInvokeExpression(math, "Atan", argument);

                    case Symbol.Value13:
                        return new CodeMethodInvokeExpression(math, "Sinh", argument);

                    case Symbol.Value14:
                        return new CodeMethodInvokeExpression(math, "Cosh", argument);

                    case Symbol.Value15:
                        return new CodeMethodInvokeExpression(math, "Tanh", argument);

                    default:
                        throw new InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// Represent the translation as a string.
        /// </summary>
        public override String ToString()
        {
            // Negation prints as (- x) and every other operator in function form; a null operand
            // prints as empty text. For Value3 with operand y the text is int (y).
            switch (uop)
            {
                case Symbol.Value0:
                    return "(- " + this.operand?.ToString() + ")";

                case Symbol.Value1:
                    return "abs (" + this.operand?.ToString() + ")";

                case Symbol.Value2:
                    return "sqrt (" + this.operand?.ToString() + ")";

                case Symbol.Value3:
                    return "int (" + this.operand?.ToString() + ")";

                case Symbol.Value4:
                    return "round (" + this.operand?.ToString() + ")";

                case Symbol.Value5:
                    return "exp (" + this.operand?.ToString() + ")";

                case Symbol.Value6:
                    return "log (" + this.operand?.ToString() + ")";

                case Symbol.Value7:
                    return "sin (" + this.operand?.ToString() + ")";

                case Symbol.Value8:
                    return "cos (" + this.operand?.ToString() + ")";

                case Symbol.Value9:
                    return "tan (" + this.operand?.ToString() + ")";

                case Symbol.Value10:
                    return "arcsin (" + this.operand?.ToString() + ")";

                case Symbol.Value11:
                    return "arccos (" + this.operand?.ToString() + ")";

                case Symbol.Value12:
                    return "arctan (" + this.operand?.ToString() + ")";
                    
                case Symbol.Value13:
                    return "sinh (" + this.operand?.ToString() + ")";

                case Symbol.Value14:
                    return "cosh (" + this.operand?.ToString() + ")";

                case Symbol.Value15:
                    return "tanh (" + this.operand?.ToString() + ")";

                default:
                    throw new InvalidOperationException();
            }
        }
	}
}
