using System;
using System.CodeDom;
using App.Streams;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using Model;
using Phase = ModelGraph.Phase;

namespace Comparisons
{
    /// <summary>
    /// It represents a comparison operator.
    /// </summary>
    public class ComparisonExpression : ChainOperatorBase
    {
        /// <summary>
        /// The operand markers start as Primary and are overwritten by TryResolveType or
        /// ResolveType; RenderAlt reads them, so one of those must run before code generation or
        /// the operand types stay Primary.
        /// </summary>
        private Marker OptsX;
        private Marker OptsY;
        private Expression x;
        private Phase compar;
        private Expression y;

        /// <summary>
        /// Initializes a new instance of the ComparisonExpression class.
        /// </summary>
        /// <param name="x">the left expression</param>
        /// <param name="compar">the comparison operator</param>
        /// <param name="y">the right expression</param>
        public ComparisonExpression(Expression x, Phase compar, Expression y)
        {
            this.OptsX = Marker.Primary;
            this.OptsY = Marker.Primary;
            this.x = x;
            this.compar = compar;
            this.y = y;
        }

        /// <summary>
        /// Create and return a new pure expression by the specified simulation context.
        /// </summary>
        /// <param name="context">the specified simulation context</param>
        /// <returns>a new pure expression</returns>
        public override Expression Derivative(DataUnit context)
        {
            return new ComparisonExpression(this.x.Derivative(context),
                this.compar,
                this.y.Derivative(context));
        }

        /// <summary>
        /// Create and return a new structured expression by the specified simulation context.
        /// </summary>
        /// <param name="context">the specified simulation context</param>
        /// <returns>a new structured expression</returns>
        public override Expression Gradient(DataUnit context)
        {
            return new ComparisonExpression(
                    this.x.Gradient(context),
                    this.compar,
                    this.y.Gradient(context));
        }

        /// <summary>
        /// Both operands must pass the Optional check after narrowing OptionalNested by each mask
        /// in turn; otherwise the result is Unknown rather than an error. If either operand stays
        /// Nested the result is PinnedNested, else Pinned.
        /// </summary>
        private TypeMask TypeAttr(TypeMask opt_x, TypeMask opt_y)
        {
            TypeMask opts = TypeMask.OptionalNested;
            if (!TypeMask.IsOptional(opts = opts.Intersect(opt_x)))
                return CounterDefaults.Unknown;
            if (!TypeMask.IsOptional(opts = opts.Intersect(opt_y)))
                return CounterDefaults.Unknown;
            if (!TypeMask.IsNested(opts))
                return TypeMask.Pinned;
            else
                return TypeMask.PinnedNested;
        }

        /// <summary>
        /// Same narrowing as TypeAttr, but a failing operand throws InvalidTermException naming
        /// which side broke the scalar rule.
        /// </summary>
        private TypeMask LeftTypeAttr(TypeMask opt_x, TypeMask opt_y)
        {
            TypeMask opts = TypeMask.OptionalNested;
            if (!TypeMask.IsOptional(opts = opts.Intersect(opt_x)))
                throw new InvalidTermException(this, "The left expression must be a scalar");
            if (!TypeMask.IsOptional(opts = opts.Intersect(opt_y)))
                throw new InvalidTermException(this, "The right expression must be a scalar");
            if (!TypeMask.IsNested(opts))
                return TypeMask.Pinned;
            else
                return TypeMask.PinnedNested;
        }

        /// <summary>
        /// Get an expression information for this node as the right value.
        /// </summary>
        /// <returns>an expression information</returns>
        public override Marker Simplify()
        {
            // Caches the operand markers so the code generator can later choose the operand
            // rendering that both sides share.
            this.OptsX = this.x.Simplify();
            this.OptsY = this.y.Simplify();
            return new Marker(this.TypeAttr(this.OptsX.Options(), this.OptsY.Options()));
        }

        /// <summary>
        /// Get an expression information for this node as the left value.
        /// </summary>
        /// <returns>an expression information</returns>
        public override Marker Normalize()
        {
            // Caches the operand markers here too; the two resolve methods differ only in whether
            // a failed check yields Unknown or throws.
            this.OptsX = this.x.Normalize();
            this.OptsY = this.y.Normalize();
            return new Marker(this.LeftTypeAttr(this.OptsX.Options(), this.OptsY.Options()));
        }

        /// <summary>
        /// Translate an expression to a corresponded translation option.
        /// </summary>
        /// <param name="ident">the specified indentation</param>
        public override string Describe(string ident)
        {
            // Binds x first and then y, so x's simulation runs before y's; a is x's value and b is
            // y's, and OptionComparOp must keep using those names. Braces are doubled because the
            // format string contains them literally.
            return string.Format("simulation.Bind({0}, function(a) {{ return simulation.Bind({1}, function(b) {{ return {2}; }}); }})",
                this.x.Describe(ident),
                this.y.Describe(ident),
                OptionComparOp());
        }

        /// <summary>
        /// Each Phase value maps to the same operator as in ToString and Binary; adding a Phase
        /// value means updating all three switches or it throws InvalidOperationException.
        /// </summary>
        private string OptionComparOp()
        {
            switch (this.compar)
            {
                case Phase.Value0:
                    return "simulation.Return(TranslationOptionOperators.Equal(a, b))";
                case Phase.Value1:
                    return "simulation.Return(TranslationOptionOperators.NotEqual(a, b))";
                case Phase.Value2:
                    return "simulation.Return(TranslationOptionOperators.Less(a, b))";
                case Phase.Value3:
                    return "simulation.Return(TranslationOptionOperators.LessOrEqual(a, b))";
                case Phase.Value4:
                    return "simulation.Return(TranslationOptionOperators.Greater(a, b))";
                case Phase.Value5:
                    return "simulation.Return(TranslationOptionOperators.GreaterOrEqual(a, b))";
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Translate to an executable expression.
        /// </summary>
        /// <param name="command">the command in which the expressin is used</param>
        public override ICodeGenerator CreateExpression(SimulationCodeTypes command)
        {
            return new ComparisonCodeGenerator(this, command);
        }

        /// <summary>
        /// Translate to an executable expression with the specified arguments.
        /// </summary>
        /// <param name="command">the command in which the expressin is used</param>
        /// <param name="args">the arguments passed to the expression</param>
        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes command, CodeExpression[] args)
        {
            return new ComparisonCodeGenerator(this, command, args);
        }

        /// <summary>
        /// Return a string that represents the expression.
        /// </summary>
        /// <returns>a string</returns>
        public override string ToString()
        {
            // Wraps the output in parentheses so nested comparisons print unambiguously.
            switch (this.compar)
            {
                case Phase.Value0:
                    return "(" + this.x + " == " + this.y + ")";
                case Phase.Value1:
                    return "(" + this.x + " != " + this.y + ")";
                case Phase.Value2:
                    return "(" + this.x + " < " + this.y + ")";
                case Phase.Value3:
                    return "(" + this.x + " <= " + this.y + ")";
                case Phase.Value4:
                    return "(" + this.x + " > " + this.y + ")";
                case Phase.Value5:
                    return "(" + this.x + " >= " + this.y + ")";
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// It represents a translator of the comparison operator.
        /// </summary>
		protected class ComparisonCodeGenerator : IRoundOperator, ICodeGenerator
        {
            /// <summary>
            /// Holds the expression instead of prebuilt operand generators, so X and Y create new
            /// generators on every call.
            /// </summary>
            private ComparisonExpression _expression;
            private CodeExpression[] _args;

            /// <summary>
            /// Initialize an instance of the ComparisonCodeGenerator class
            /// </summary>
            /// <param name="expression">the expression we are translating</param>
            /// <param name="command">the command</param>
            public ComparisonCodeGenerator(ComparisonExpression expression, SimulationCodeTypes command) : this(expression, command, null)
            {
            }

            /// <summary>
            /// Initialize an instance of the ComparisonCodeGenerator class
            /// </summary>
            /// <param name="expression">the expression we are interested in</param>
            /// <param name="command">the executing command</param>
            /// <param name="args">the expression arguments</param>
            public ComparisonCodeGenerator(ComparisonExpression expression, SimulationCodeTypes command, CodeExpression[] args)
            {
                _expression = expression;
                _args = args;
            }

            /// <summary>
            /// A null _args selects the argument-free overload, so both operands always get the
            /// same arguments as this generator.
            /// </summary>
            private ICodeGenerator X(SimulationCodeTypes command)
            {
                if (_args == null)
                    return this._expression.x.CreateExpression(command);
                else
                    return this._expression.x.CreateIndexedExpression(command, this._args);
            }

            private ICodeGenerator Y(SimulationCodeTypes command)
            {
                if (_args == null)
                    return this._expression.y.CreateExpression(command);
                else
                    return this._expression.y.CreateIndexedExpression(command, this._args);
            }

            /// <summary>
            /// Translate to a floating point C# expression.
            /// </summary>
            /// <param name="command">the command in which the expressin is used</param>
            /// <returns>a floating point C# expression</returns>
            public virtual CodeExpression Render5(SimulationCodeTypes command)
            {
                // Renders the comparison result and converts it to double for contexts that expect
                // a number.
                return ConvertHelper.ToDouble(this.RenderAlt(command));
            }

            /// <summary>
            /// Translate to an integer C# expression.
            /// </summary>
            /// <param name="command">the command in which the expressin is used</param>
            /// <returns>an integer C# expression</returns>
            public virtual CodeExpression RenderNegated(SimulationCodeTypes command)
            {
                // Renders the comparison result and converts it to an integer for contexts that
                // expect an integer.
                return ConvertHelper.ToInt32(this.RenderAlt(command));
            }

            /// <summary>
            /// Translate to a C# expression.
            /// </summary>
            /// <param name="command">the command in which the expressin is used</param>
            /// <returns>a C# expression</returns>
            public virtual CodeExpression RenderAlt(SimulationCodeTypes command)
            {
                // Both operands must implement IRoundOperator; the cast throws
                // InvalidCastException otherwise.
                IRoundOperator xt = (IRoundOperator)X(command);
                IRoundOperator yt = (IRoundOperator)Y(command);
                // Checks are tried in order Option4, Option3, Option2, and only a pair where both
                // sides match is accepted; mixed operand kinds fall through to the exception.
                if (this._expression.OptsX.IsOption4() &&
                    this._expression.OptsY.IsOption4())
                    return this.Binary(xt.RenderAlt(command), yt.RenderAlt(command));
                if (this._expression.OptsX.IsOption3() &&
                    this._expression.OptsY.IsOption3())
                    return this.Binary(xt.RenderNegated(command), yt.RenderNegated(command));
                if (this._expression.OptsX.IsOption2() &&
                    this._expression.OptsY.IsOption2())
                    return this.Binary(xt.Render5(command), yt.Render5(command));

                throw new InvalidOperationException();
            }

            /// <summary>
            /// Equality uses CodeDom IdentityEquality and IdentityInequality, which is how CodeDom
            /// expresses the C# == and != operators.
            /// </summary>
            private CodeExpression Binary(CodeExpression x, CodeExpression y)
            {
                switch (this._expression.compar)
                {
                    case Phase.Value0:
                        return new CodeBinaryOperatorExpression(x, CodeBinaryOperatorType.IdentityEquality, y);
                    case Phase.Value1:
                        return new CodeBinaryOperatorExpression(x, CodeBinaryOperatorType.IdentityInequality, y);
                    case Phase.Value2:
                        return new CodeBinaryOperatorExpression(x, CodeBinaryOperatorType.LessThan, y);
                    case Phase.Value3:
                        return new CodeBinaryOperatorExpression(x, CodeBinaryOperatorType.LessThanOrEqual, y);
                    case Phase.Value4:
                        return new CodeBinaryOperatorExpression(x, CodeBinaryOperatorType.GreaterThan, y);
                    case Phase.Value5:
                        return new CodeBinaryOperatorExpression(x, CodeBinaryOperatorType.GreaterThanOrEqual, y);
                }
                throw new InvalidOperationException();
            }
        }
    }

}
