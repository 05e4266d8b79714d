/*
 * Models a two-operand arithmetic term whose operator, a Category value, picks the branch in every
 * switch. The term has three renderings: plain text in infix or function form, a script string of
 * nested simulation.Bind calls, and C# CodeDom expressions. Derivative and Gradient rebuild the
 * term with both operands transformed. Simplify and Normalize check operand types: the first
 * returns CounterDefaults.Invalid on a mismatch and the second throws InvalidTermException. Code
 * generation goes through the nested BinaryCodeGenerator, which asks each operand for its own
 * generator and joins the results either in integer form (RenderNegated) or in double form
 * (Render5).
 */
using System;
using System.CodeDom;

using Core;
using ModelGraph;
using Model;
using CodeDomAdapters;
using CacheMetricExpressions;
using App.Streams;
using App.FunctionTerms;

namespace App.Functions
{
    /// <summary>
    /// Represents an applied operator translation.
    /// </summary>
	public class BinaryArithmetic: ActionBase
	{
        /// <summary>
        /// Creates an operator translation.
        /// </summary>
        public BinaryArithmetic(
            Expression left,
            Category op,
            Expression right)
        {
            // Operands and operator are stored as given and nothing is checked here, so an
            // operator outside Value0 to Value7 is only rejected when a switch over it reaches its
            // default branch and throws InvalidOperationException.
            this.eleft  = left;
            this.eop    = op;
            this.eright = right;
        }

        Expression eleft;
        Category eop;
        Expression eright;

        /// <summary>
        /// Bind the translation to the specified unit.
        /// </summary>
        public override Expression Derivative(DataUnit unit)
        {
            // Transforms each operand against the same unit and keeps the operator, returning a
            // new term and leaving this instance's fields as they were.
            return new BinaryArithmetic(
                eleft.Derivative(unit),
                eop,
                eright.Derivative(unit));
        }

        /// <summary>
        /// Bind the translation to the specified unit.
        /// </summary>
        public override Expression Gradient(DataUnit unit)
        {
            // Same shape as Derivative but through Gradient; C# evaluates the arguments in order,
            // so the left operand is transformed before the right one.
            return new BinaryArithmetic(
                eleft.Gradient(unit),
                eop,
                eright.Gradient(unit));
        }

        #region Type Checking
        
        /// <summary>
        /// Picks the widest mask the result may have before the operands narrow it. Value0, Value1,
        /// Value2 and Value5 are the operators that CreateIntegerOperation can render, and they
        /// start from SizedNested; every other operator starts from OptionalNested.
        /// </summary>
        TypeMask GetResultMask()
        {
            Category op = this.eop;

            if (op == Category.Value0 || op == Category.Value1 || op == Category.Value2 || op == Category.Value5)
            {
                return TypeMask.SizedNested;
            }

            return TypeMask.OptionalNested;
        }

        /// <summary>
        /// Lenient check used by Simplify. The starting mask is intersected with the left mask and
        /// then with the right mask. As soon as an intersection fails TypeMask.IsOptional,
        /// CounterDefaults.Invalid is returned, so the right mask is never looked at when the left
        /// already fails.
        /// </summary>
        TypeMask CheckTypes(TypeMask leftMask, TypeMask rightMask)
        {
            TypeMask mask = this.GetResultMask();

            mask = mask.Intersect(leftMask);

            if (!TypeMask.IsOptional(mask))
            {
                return CounterDefaults.Invalid;
            }

            mask = mask.Intersect(rightMask);

            if (!TypeMask.IsOptional(mask))
            {
                return CounterDefaults.Invalid;
            }

            return mask;
        }

        /// <summary>
        /// Strict twin of CheckTypes, used by Normalize. The same two intersections run in the same
        /// order, but a failure throws InvalidTermException naming the rejected side, so a term
        /// with two bad operands reports only the left one.
        /// </summary>
        TypeMask CheckTypesStrict(TypeMask leftMask, TypeMask rightMask)
        {
            TypeMask mask = this.GetResultMask();

            mask = mask.Intersect(leftMask);

            if (!TypeMask.IsOptional(mask))
            {
                throw new InvalidTermException(this, "The first (left) argument must be a scalar expression");
            }

            mask = mask.Intersect(rightMask);

            if (!TypeMask.IsOptional(mask))
            {
                throw new InvalidTermException(this, "The second (right) argument must be a scalar expression");
            }

            return mask;
        }
        
        #endregion Type Checking

        /// <summary>
        /// Both operands are simplified and only their option masks are used, so the returned
        /// Marker carries just the combined mask or CounterDefaults.Invalid.
        /// </summary>
        public override Marker Simplify()
        {
            Marker left = eleft.Simplify();
            Marker right = eright.Simplify();

            return new Marker(this.CheckTypes(left.Options(), right.Options()));
        }

        /// <summary>
        /// Operands are normalized before the strict check, so an exception raised inside an
        /// operand's own Normalize comes before any error about this term.
        /// </summary>
        public override Marker Normalize()
        {
            Marker left = eleft.Normalize();
            Marker right = eright.Normalize();

            return new Marker(this.CheckTypesStrict(left.Options(), right.Options()));
        }

        /// <summary>
        /// Binds the left value to a and the right value to b, then the operator code joins them;
        /// the doubled braces are String.Format escapes for literal braces. For Value0 with
        /// operands described as x and y the result is simulation.Bind(x, function(a) { return
        /// simulation.Bind(y, function(b) { return simulation.Return(TranslationOptionModule.Add(a,
        /// b)); })}).
        /// </summary>
        public override String Describe(String prefix)
        {
            return String.Format(
                "simulation.Bind({0}, function(a) {{ return simulation.Bind({1}, function(b) {{ return {2}; }})}})",
                eleft.Describe(prefix),
                eright.Describe(prefix),
                this.GetOperationCode());
        }

        /// <summary>
        /// Maps each operator to the script call that combines a and b. Value6 is written as Log(a)
        /// divided by Log(b), which agrees with the two-argument Math.Log used by the C# rendering.
        /// </summary>
        String GetOperationCode()
        {
            switch (this.eop)
            {
                case Category.Value0:
                    return "simulation.Return(TranslationOptionModule.Add(a, b))";

                case Category.Value1:
                    return "simulation.Return(TranslationOptionModule.Sub(a, b))";

                case Category.Value2:
                    return "simulation.Return(TranslationOptionModule.Mult(a, b))";

                case Category.Value3:
                    return "simulation.Return(TranslationOptionModule.Div(a, b))";

                case Category.Value5:
                    return "simulation.Return(TranslationOptionModule.Modulo(a, b))";

                case Category.Value4:
                    return "simulation.Return(TranslationOptionModule.Pow(a, b))";

                case Category.Value6:
                    return "simulation.Return(TranslationOptionModule.Div(TranslationOptionModule.Log(a), TranslationOptionModule.Log(b)))";

                case Category.Value7:
                    return "simulation.Return(TranslationOptionModule.Atan2(a, b))";

                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Represent the translation in the C# code.
        /// </summary>
        public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
        {
            // No code is rendered yet; the generator builds fresh operand generators each time one
            // of its render methods runs.
            return new BinaryCodeGenerator(this, types);
        }

        /// <summary>
        /// Represent the translation in the C# code.
        /// </summary>
        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] codes)
        {
            // The index codes travel with the generator, which hands the same array to both
            // operands when it renders.
            return new BinaryCodeGenerator(this, types, codes);
        }

        /// <summary>
        /// Represents a C# code.
        /// </summary>
        protected class BinaryCodeGenerator : IRoundOperator, ICodeGenerator
        {
            /// <summary>
            /// Creates a C# code.
            /// </summary>
            public BinaryCodeGenerator(BinaryArithmetic translation, SimulationCodeTypes types) :
                this(translation, types, null)
            {
            }

            /// <summary>
            /// Creates a C# code.
            /// </summary>
            public BinaryCodeGenerator(BinaryArithmetic translation, SimulationCodeTypes types, CodeExpression[] codes)
            {
                this.translation = translation;
                this.leftCodes = codes;
            }

            BinaryArithmetic translation;
            /// <summary>
            /// A null array means the operands are rendered through CreateExpression. A non-null
            /// array sends these same codes to both the left and the right operand through
            /// CreateIndexedExpression.
            /// </summary>
            CodeExpression[] leftCodes;

            /// <summary>
            /// Builds a new operand generator on every call, so rendering the left operand twice
            /// creates two separate generator objects.
            /// </summary>
            ICodeGenerator GetLeftCode(SimulationCodeTypes types)
            {
                if (leftCodes == null)
                {
                    return translation.eleft.CreateExpression(types);
                }
                else
                {
                    return translation.eleft.CreateIndexedExpression(types, leftCodes);
                }
            }

            ICodeGenerator GetRightCode(SimulationCodeTypes types)
            {
                if (leftCodes == null)
                {
                    return translation.eright.CreateExpression(types);
                }
                else
                {
                    return translation.eright.CreateIndexedExpression(types, leftCodes);
                }
            }

            /// <summary>
            /// The boolean form is the double rendering from Render5 wrapped in
            /// ConvertHelper.ToBoolean, so no operator has a separate boolean rendering.
            /// </summary>
            public virtual CodeExpression RenderAlt(SimulationCodeTypes types)
            {
                return ConvertHelper.ToBoolean(this.Render5(types));
            }

            /// <summary>
            /// Integer rendering. For Value0, Value1, Value2 and Value5, both operands are rendered
            /// through their own RenderNegated and joined with the matching CodeDom operator, so
            /// the whole subtree stays in integer form. Every other operator, division and power
            /// included, is rendered as a double by Render5 and then converted with
            /// ConvertHelper.ToInt32.
            /// </summary>
            public virtual CodeExpression RenderNegated(SimulationCodeTypes types)
            {
                Category op = translation.eop;

                if (op == Category.Value0 || op == Category.Value1 || op == Category.Value2 || op == Category.Value5)
                {
                    // Each operand generator must implement IRoundOperator; one that does not
                    // makes this cast throw InvalidCastException.
                    CodeExpression leftCode = ((IRoundOperator)this.GetLeftCode(types)).RenderNegated(types);
                    CodeExpression rightCode = ((IRoundOperator)this.GetRightCode(types)).RenderNegated(types);

                    return this.CreateIntegerOperation(leftCode, rightCode);
                }

                return ConvertHelper.ToInt32(this.Render5(types));
            }

            /// <summary>
            /// Called only for the four operators tested in RenderNegated, so its default branch is
            /// not reached from there.
            /// </summary>
            CodeExpression CreateIntegerOperation(CodeExpression leftCode, CodeExpression rightCode)
            {
                switch (translation.eop)
                {
                    case Category.Value0:
                        return new CodeBinaryOperatorExpression(leftCode, CodeBinaryOperatorType.Add, rightCode);

                    case Category.Value1:
                        return new CodeBinaryOperatorExpression(leftCode, CodeBinaryOperatorType.Subtract, rightCode);

                    case Category.Value2:
                        return new CodeBinaryOperatorExpression(leftCode, CodeBinaryOperatorType.Multiply, rightCode);

                    case Category.Value5:
                        return new CodeBinaryOperatorExpression(leftCode, CodeBinaryOperatorType.Modulus, rightCode);

                    default:
                        throw new InvalidOperationException();
                }
            }

            /// <summary>
            /// Double rendering. Power is handled first because it may use a fixed-exponent helper
            /// and needs to inspect the unrendered right operand. Every other operator renders both
            /// operands as doubles and joins them in CreateDoubleOperation.
            /// </summary>
            public virtual CodeExpression Render5(SimulationCodeTypes types)
            {
                if (translation.eop == Category.Value4)
                {
                    return this.CreatePower(types);
                }

                CodeExpression leftCode = ((IRoundOperator)this.GetLeftCode(types)).Render5(types);
                CodeExpression rightCode = ((IRoundOperator)this.GetRightCode(types)).Render5(types);

                return this.CreateDoubleOperation(leftCode, rightCode);
            }

            /// <summary>
            /// Value4 has no case here because Render5 sends power to CreatePower before this
            /// switch is reached. Value6 and Value7 become Math calls rather than operators.
            /// </summary>
            CodeExpression CreateDoubleOperation(CodeExpression leftCode, CodeExpression rightCode)
            {
                switch (translation.eop)
                {
                    case Category.Value0:
                        return new CodeBinaryOperatorExpression(leftCode, CodeBinaryOperatorType.Add, rightCode);

                    case Category.Value1:
                        return new CodeBinaryOperatorExpression(leftCode, CodeBinaryOperatorType.Subtract, rightCode);

                    case Category.Value2:
                        return new CodeBinaryOperatorExpression(leftCode, CodeBinaryOperatorType.Multiply, rightCode);

                    case Category.Value3:
                        return new CodeBinaryOperatorExpression(leftCode, CodeBinaryOperatorType.Divide, rightCode);

                    case Category.Value5:
                        return new CodeBinaryOperatorExpression(leftCode, CodeBinaryOperatorType.Modulus, rightCode);

                    case Category.Value6:
                        return CreateMathLog(leftCode, rightCode);

                    case Category.Value7:
                        return CreateMathAtan2(leftCode, rightCode);

                    default:
                        throw new InvalidOperationException();
                }
            }

            /// <summary>
            /// A right operand that is a ConstantReturn with a value from 1 to 5 uses the
            /// fixed-power helper, so x ^ 3 becomes BuiltInFunctions.Pow3(x). Any other exponent
            /// falls through to Math.Pow with both operands rendered as doubles; this covers 0, 6,
            /// negative values and any non-constant expression.
            /// </summary>
            CodeExpression CreatePower(SimulationCodeTypes types)
            {
                ConstantReturn constant = translation.eright as ConstantReturn;

                if (constant != null)
                {
                    int power = constant.Value;

                    if (0 < power && power < 6)
                    {
                        return this.CreateIntegerPower(types, power);
                    }
                }

                CodeExpression leftCode = ((IRoundOperator)this.GetLeftCode(types)).Render5(types);
                CodeExpression rightCode = ((IRoundOperator)this.GetRightCode(types)).Render5(types);

                return CreateMathPow(leftCode, rightCode);
            }

            /// <summary>
            /// Only the left operand is rendered; the exponent is carried in the helper's method
            /// name.
            /// </summary>
            CodeExpression CreateIntegerPower(SimulationCodeTypes types, int power)
            {
                return CreateIntegerPower(((IRoundOperator)this.GetLeftCode(types)).Render5(types), power);
            }

            /// <summary>
            /// A power of 1 returns the base unchanged, so x ^ 1 emits just x. Powers 2 to 5 build
            /// the method name from the number, giving Pow2 through Pow5 on BuiltInFunctions.
            /// </summary>
            static CodeExpression CreateIntegerPower(CodeExpression code, int power)
            {
                if (power == 1)
                {
                    return code;
                }

                return new CodeMethodInvokeExpression(
                    new CodeTypeReferenceExpression(typeof(RenreNex.Lang.Simulations.Utils.BuiltInFunctions)),
                    "Pow" + power.ToString(),
                    code);
            }

            static CodeExpression CreateMathPow(CodeExpression leftCode, CodeExpression rightCode)
            {
                return new CodeMethodInvokeExpression(
                    new CodeTypeReferenceExpression(typeof(Math)),
                    "Pow",
                    leftCode,
                    rightCode);
            }

            /// <summary>
            /// Emits the two-argument Math.Log, which gives the logarithm of the left operand in
            /// the base given by the right operand; for 8 and 2 it yields 3.
            /// </summary>
            static CodeExpression CreateMathLog(CodeExpression leftCode, CodeExpression rightCode)
            {
                return new CodeMethodInvokeExpression(
                    new CodeTypeReferenceExpression(typeof(Math)),
                    "Log",
                    leftCode,
                    rightCode);
            }

            /// <summary>
            /// Math.Atan2 takes y first, so the left operand is the y coordinate and the right
            /// operand the x coordinate; for 1 and 1 it yields about 0.785.
            /// </summary>
            static CodeExpression CreateMathAtan2(CodeExpression leftCode, CodeExpression rightCode)
            {
                return new CodeMethodInvokeExpression(
                    new CodeTypeReferenceExpression(typeof(Math)),
                    "Atan2",
                    leftCode,
                    rightCode);
            }
        }

        /// <summary>
        /// Represent the translation as a string.
        /// </summary>
        public override String ToString()
        {
            // Value0 to Value4 print infix inside parentheses, while Value5, Value6 and Value7
            // print in function form. A null operand prints as empty text through the
            // null-conditional operator. For Value3 with operands a and b the text is (a / b).
            switch (this.eop)
            {
                case Category.Value0:
                    return "(" + eleft?.ToString() + " + " + eright?.ToString() + ")";

                case Category.Value1:
                    return "(" + eleft?.ToString() + " - " + eright?.ToString() + ")";

                case Category.Value2:
                    return "(" + eleft?.ToString() + " * " + eright?.ToString() + ")";

                case Category.Value3:
                    return "(" + eleft?.ToString() + " / " + eright?.ToString() + ")";

                case Category.Value4:
                    return "(" + eleft?.ToString() + " ^ " + eright?.ToString() + ")";

                case Category.Value5:
                    return "mod (" + eleft?.ToString() + ", " + eright?.ToString() + ")";

                case Category.Value6:
                    return "log (" + eleft?.ToString() + ", " + eright?.ToString() + ")";

                case Category.Value7:
                    return "arctan (" + eleft?.ToString() + ", " + eright?.ToString() + ")";

                default:
                    throw new InvalidOperationException();
            }
        }
	}
}
