using System.CodeDom;
using App.Expressions;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;

namespace Expressions
{
    /// <summary>
    /// It represents the add method of SamplingStats.
    /// </summary>
    public class SamplingStatsAdd : SamplingTermBase
    {
        /// <summary>
        /// x is the value being added and y is the SamplingStats; the order is opposite to the
        /// append arguments.
        /// </summary>
        private Expression x;
        private Expression y;

        /// <summary>
        /// Initializes a new instance of the SamplingStatsAdd class.
        /// </summary>
        /// <param name="x">the specified expression</param>
        /// <param name="sstats">the specified expression</param>
        public SamplingStatsAdd(Expression x, Expression sstats)
        {
            this.x = x;
            this.y = sstats;
        }

        /// <summary>
        /// Create and return a new pure expression by the specified simulation context.
        /// </summary>
        /// <param name="context">the specified simulation context</param>
        /// <returns>a new pure expression</returns>
        public override Expression Derivative(DataUnit context)
        {
            return new SamplingStatsAdd(this.x.Derivative(context), this.y.Derivative(context));
        }

        /// <summary>
        /// Create and return a new structured expression by the specified simulation context.
        /// </summary>
        /// <param name="context">the specified simulation context</param>
        /// <returns>a new structured expression</returns>
        public override Expression Gradient(DataUnit context)
        {
            return new SamplingStatsAdd(this.x.Gradient(context), this.y.Gradient(context));
        }

        /// <summary>
        /// The statistics kind decides which values it accepts: a Weak stats takes only a Sized
        /// value and gives WeakNested, and a Global stats takes any Optional value and gives
        /// GlobalNested. Anything else gives Unknown.
        /// </summary>
        private TypeMask TypeAttr(TypeMask opt_x, TypeMask opt_y)
        {
            // The stats argument is checked first, so an unrecognised stats gives Unknown whatever
            // x is.
            if (TypeMask.IsWeak(opt_y))
            {
                if (TypeMask.IsSized(opt_x))
                    return TypeMask.WeakNested;
                else
                    return CounterDefaults.Unknown;
            }
            else if (TypeMask.IsGlobal(opt_y))
            {
                if (TypeMask.IsOptional(opt_x))
                    return TypeMask.GlobalNested;
                else
                    return CounterDefaults.Unknown;
            }
            else
            {
                return CounterDefaults.Unknown;
            }
        }

        /// <summary>
        /// Mirrors TypeAttr but throws; the messages call Sized an integer and Optional a scalar.
        /// </summary>
        private TypeMask LeftTypeAttr(TypeMask opt_x, TypeMask opt_y)
        {
            if (TypeMask.IsWeak(opt_y))
            {
                if (TypeMask.IsSized(opt_x))
                    return TypeMask.WeakNested;
                else
                    throw new InvalidTermException(this.x, "Expected the first argument to be an integer expression");
            }
            else if (TypeMask.IsGlobal(opt_y))
            {
                if (TypeMask.IsOptional(opt_x))
                    return TypeMask.GlobalNested;
                else
                    throw new InvalidTermException(this.x, "Expected the first argument to be a scalar expression");
            }
            else
            {
                // Blames y, since no Weak or Global kind was recognised for the statistics
                // argument.
                throw new InvalidTermException(this.y, "Expected the second argument to be a SamplingStats expression");
            }
        }

		/// <summary>
		/// Get an expression information for this node.
		/// </summary>
		/// <returns>an expression information</returns>
		public override Marker Simplify()
        {
            Marker i1 = this.x.Simplify();
            Marker i2 = this.y.Simplify();
            return new Marker(this.TypeAttr(i1.Options(), i2.Options()));
        }

		/// <summary>
		/// Get an expression information for this node as the left value.
		/// </summary>
		/// <returns>an expression information</returns>
		public override Marker Normalize()
        {
            Marker i1 = this.x.Normalize();
            Marker i2 = this.y.Normalize();
            return new Marker(this.LeftTypeAttr(i1.Options(), i2.Options()));
        }

        /// <summary>
        /// Translate an expression to a corresponded translation option.
        /// </summary>
        /// <param name="ident">the specified indentation</param>
        public override string Describe(string ident)
        {
            // Binds the value first as a and then the stats as st, so the value's simulation runs
            // before the stats'. The literal CRLF line breaks shape the emitted script.
            return string.Format("simulation.Bind({0}, function(a) {{ \r\n  return simulation.Bind({1}, function(st) {{ \r\n    return simulation.Return(TranslationOptionModule.SamplingStatsAdd(a, st)); \r\n  }}); \r\n}})",
                this.x.Describe(ident),
                this.y.Describe(ident));
        }

        /// <summary>
        /// Translate to an executable expression.
        /// </summary>
        /// <param name="command">the command in which the expressin is used</param>
        public override ICodeGenerator CreateExpression(SimulationCodeTypes command)
        {
            return new SamplingStatsAddCode(this, command);
        }

        /// <summary>
        /// Translate to an executable expression with the specified arguments.
        /// </summary>
        /// <param name="command">the command in which the expressin is used</param>
        /// <param name="args">the arguments passed to the expression</param>
        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes command, CodeExpression[] args)
        {
            return new SamplingStatsAddCode(this, command, args);
        }

        /// <summary>
        /// Return a string that represents the expression.
        /// </summary>
        /// <returns>a string</returns>
        public override string ToString()
        {
            return "SamplingStats.add(" + this.x + ", " + this.y + ")";
        }

        /// <summary>
        /// It represents a translator of the SamplingStats.add expression.
        /// </summary>
		protected class SamplingStatsAddCode : ISqrtOperator, ICodeGenerator, IMultiplyOperator
        {
            /// <summary>
            /// Holds the expression so that each render call creates new argument generators.
            /// </summary>
            private SamplingStatsAdd _expression;
            private CodeExpression[] _args;

            /// <summary>
            /// Initialize an instance of the SamplingStatsAddCode class
            /// </summary>
            /// <param name="expression">the expression we are translating</param>
            /// <param name="command">the command</param>
            public SamplingStatsAddCode(SamplingStatsAdd expression, SimulationCodeTypes command) : this(expression, command, null)
            {
            }

            /// <summary>
            /// Initialize an instance of the SamplingStatsAddCode class
            /// </summary>
            /// <param name="expression">the expression we are interested in</param>
            /// <param name="command">the executing command</param>
            /// <param name="args">the expression arguments</param>
            public SamplingStatsAddCode(SamplingStatsAdd expression, SimulationCodeTypes command, CodeExpression[] args)
            {
                _expression = expression;
                _args = args;
            }

			/// <summary>
			/// Translate to an integer statistics C# expression.
			/// </summary>
			/// <param name="command">the command in which the expressin is used</param>
			/// <returns>a C# expression</returns>
			public virtual CodeExpression Render3(SimulationCodeTypes command)
            {
                // call the method
                CodeExpression expr_st1 = this.SamplingStats(command).Render3(command);
                // A Weak, integer, stats gets the value rendered through RenderNegated, the
                // integer form, to match the type rule.
                CodeExpression expr_t = this.What(command).RenderNegated(command);
                // Emits st.Add(value) on the stats expression; whether Add returns a new stats or
                // changes it is up to the runtime type.
                return new CodeMethodInvokeExpression(expr_st1, "Add", expr_t);
            }

			/// <summary>
			/// Translate to a floating point statistics C# expression.
			/// </summary>
			/// <param name="command">the command in which the expressin is used</param>
			/// <returns>a C# expression</returns>
			public virtual CodeExpression Render4(SimulationCodeTypes command)
            {
                // call the method
                CodeExpression expr_st1 = this.SamplingStatsU(command).Render4(command);
                // A Global, floating, stats gets the value rendered through Render5, the double
                // form.
                CodeExpression expr_t = this.What(command).Render5(command);
                return new CodeMethodInvokeExpression(expr_st1, "Add", expr_t);
            }

            /// <summary>
            /// The value's generator must implement IRoundOperator, or the cast throws.
            /// </summary>
            private IRoundOperator What(SimulationCodeTypes command)
            {
                if (_args == null)
                    return (IRoundOperator)this._expression.x.CreateExpression(command);
                else
                    return (IRoundOperator)this._expression.x.CreateIndexedExpression(command, this._args);
            }

            /// <summary>
            /// The ISqrtOperator view serves Render3 and the IMultiplyOperator view below serves
            /// Render4; y's generator must implement whichever the caller needs.
            /// </summary>
            private ISqrtOperator SamplingStats(SimulationCodeTypes command)
            {
                if (_args == null)
                    return (ISqrtOperator)this._expression.y.CreateExpression(command);
                else
                    return (ISqrtOperator)this._expression.y.CreateIndexedExpression(command, this._args);
            }

            private IMultiplyOperator SamplingStatsU(SimulationCodeTypes command)
            {
                if (_args == null)
                    return (IMultiplyOperator)this._expression.y.CreateExpression(command);
                else
                    return (IMultiplyOperator)this._expression.y.CreateIndexedExpression(command, this._args);
            }
        }
    }
}
