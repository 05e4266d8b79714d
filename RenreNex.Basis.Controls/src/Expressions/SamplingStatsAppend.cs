using System.CodeDom;
using App.Expressions;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;

namespace Expressions
{
    /// <summary>
    /// It represents the append method of SamplingStats.
    /// </summary>
    public class SamplingStatsAppend : SamplingTermBase
    {
        private Expression x;
        private Expression y;

        /// <summary>
        /// Initializes a new instance of the SamplingStatsAppend class.
        /// </summary>
        /// <param name="sstats1">the specified expression</param>
        /// <param name="sstats2">the specified expression</param>
        public SamplingStatsAppend(Expression sstats1, Expression sstats2)
        {
            this.x = sstats1;
            this.y = sstats2;
        }

        /// <summary>
        /// Create and return a new pure expression by the specified simulation context.
        /// </summary>
        /// <param name="context">the specified simulation context</param>
        /// <returns>a new pure expression</returns>
        public override Expression Derivative(DataUnit context)
        {
            return new SamplingStatsAppend(this.x.Derivative(context), this.y.Derivative(context));
        }

        /// <summary>
        /// Create and return a new structured expression by the specified simulation context.
        /// </summary>
        /// <param name="context">the specified simulation context</param>
        /// <returns>a new structured expression</returns>
        public override Expression Gradient(DataUnit context)
        {
            return new SamplingStatsAppend(this.x.Gradient(context), this.y.Gradient(context));
        }

        /// <summary>
        /// Both arguments must be stats of the same kind: Weak with Weak gives WeakNested, Global
        /// with Global gives GlobalNested, and a mixed or unknown pair gives Unknown.
        /// </summary>
        private TypeMask TypeAttr(TypeMask opt_x, TypeMask opt_y)
        {
            if (TypeMask.IsWeak(opt_x))
            {
                if (TypeMask.IsWeak(opt_y))
                    return TypeMask.WeakNested;
                else
                    return CounterDefaults.Unknown;
            }
            else if (TypeMask.IsGlobal(opt_x))
            {
                if (TypeMask.IsGlobal(opt_y))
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
        /// Every failure throws the same message and blames x, even when y is the mismatched
        /// argument.
        /// </summary>
        private TypeMask LeftTypeAttr(TypeMask opt_x, TypeMask opt_y)
        {
            if (TypeMask.IsWeak(opt_x))
            {
                if (TypeMask.IsWeak(opt_y))
                    return TypeMask.WeakNested;
                else
                    throw new InvalidTermException(this.x, "Expected the both arguments to be SamplingStats expressions of the same type");
            }
            else if (TypeMask.IsGlobal(opt_x))
            {
                if (TypeMask.IsGlobal(opt_y))
                    return TypeMask.GlobalNested;
                else
                    throw new InvalidTermException(this.x, "Expected the both arguments to be SamplingStats expressions of the same type");
            }
            else
            {
                throw new InvalidTermException(this.x, "Expected the both arguments to be SamplingStats expressions of the same type");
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
            // st1 is bound before st2, so the first argument's simulation runs first. The CRLF
            // breaks are part of the emitted script.
            return string.Format("simulation.Bind({0}, function(st1) {{ \r\n  return simulation.Bind({1}, function(st2) {{ \r\n    return simulation.Return(TranslationOptionModule.SamplingStatsAppend(st1, st2)); \r\n  }}); \r\n}})",
                this.x.Describe(ident),
                this.y.Describe(ident));
        }

        /// <summary>
        /// Translate to an executable expression.
        /// </summary>
        /// <param name="command">the command in which the expressin is used</param>
        public override ICodeGenerator CreateExpression(SimulationCodeTypes command)
        {
            return new SamplingStatsAppendCode(this, command);
        }

        /// <summary>
        /// Translate to an executable expression with the specified arguments.
        /// </summary>
        /// <param name="command">the command in which the expressin is used</param>
        /// <param name="args">the arguments passed to the expression</param>
        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes command, CodeExpression[] args)
        {
            return new SamplingStatsAppendCode(this, command, args);
        }

        /// <summary>
        /// Return a string that represents the expression.
        /// </summary>
        /// <returns>a string</returns>
        public override string ToString()
        {
            return "SamplingStats.append(" + this.x + ", " + this.y + ")";
        }

        /// <summary>
        /// It represents a translator of the SamplingStats.append expression.
        /// </summary>
		protected class SamplingStatsAppendCode : ISqrtOperator, ICodeGenerator, IMultiplyOperator
        {
            /// <summary>
            /// Holds the expression instead of prebuilt generators; each render call builds both
            /// argument generators again.
            /// </summary>
            private SamplingStatsAppend _expression;
            private CodeExpression[] _args;

            /// <summary>
            /// Initialize an instance of the SamplingStatsAppendCode class
            /// </summary>
            /// <param name="expression">the expression we are translating</param>
            /// <param name="command">the command</param>
            public SamplingStatsAppendCode(SamplingStatsAppend expression, SimulationCodeTypes command) : this(expression, command, null)
            {
            }

            /// <summary>
            /// Initialize an instance of the SamplingStatsAppendCode class
            /// </summary>
            /// <param name="expression">the expression we are interested in</param>
            /// <param name="command">the executing command</param>
            /// <param name="args">the expression arguments</param>
            public SamplingStatsAppendCode(SamplingStatsAppend expression, SimulationCodeTypes command, CodeExpression[] args)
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
                CodeExpression expr_st1 = this.SamplingStats1(command).Render3(command);
                // Both arguments render in the same form, integer in Render3 and floating in
                // Render4, matching the type rule that they share one kind.
                CodeExpression expr_st2 = this.SamplingStats2(command).Render3(command);
                // Emits st1.Append(st2); the receiver is the first argument, so the argument order
                // is kept.
                return new CodeMethodInvokeExpression(expr_st1, "Append", expr_st2);
            }

			/// <summary>
			/// Translate to a floating point statistics C# expression.
			/// </summary>
			/// <param name="command">the command in which the expressin is used</param>
			/// <returns>a C# expression</returns>
			public virtual CodeExpression Render4(SimulationCodeTypes command)
            {
                // call the method
                CodeExpression expr_st1 = this.SamplingStats1U(command).Render4(command);
                // Both arguments use the floating-point form.
                CodeExpression expr_st2 = SamplingStats2U(command).Render4(command);
                return new CodeMethodInvokeExpression(expr_st1, "Append", expr_st2);
            }

            /// <summary>
            /// The ISqrtOperator cast is used for integer stats; a generator lacking that interface
            /// throws InvalidCastException.
            /// </summary>
            private ISqrtOperator SamplingStats1(SimulationCodeTypes command)
            {
                if (_args == null)
                    return (ISqrtOperator)this._expression.x.CreateExpression(command);
                else
                    return (ISqrtOperator)this._expression.x.CreateIndexedExpression(command, this._args);
            }

			/// <summary>
			/// The IMultiplyOperator view serves floating stats rendering.
			/// </summary>
			private IMultiplyOperator SamplingStats1U(SimulationCodeTypes command)
			{
				if (_args == null)
					return (IMultiplyOperator)this._expression.x.CreateExpression(command);
				else
					return (IMultiplyOperator)this._expression.x.CreateIndexedExpression(command, this._args);
			}

			private ISqrtOperator SamplingStats2(SimulationCodeTypes command)
            {
                if (_args == null)
                    return (ISqrtOperator)this._expression.y.CreateExpression(command);
                else
                    return (ISqrtOperator)this._expression.y.CreateIndexedExpression(command, this._args);
            }

			private IMultiplyOperator SamplingStats2U(SimulationCodeTypes command)
			{
				if (_args == null)
					return (IMultiplyOperator)this._expression.y.CreateExpression(command);
				else
					return (IMultiplyOperator)this._expression.y.CreateIndexedExpression(command, this._args);
			}
        }
    }
}
