using System;
using System.CodeDom;
using App.Expressions;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using Model;

namespace Expressions
{
    /// <summary>
    /// It represents the property of SamplingStats.
    /// </summary>
    public class SamplingStatsAccessor : SamplingTermBase
    {
        private Kind property;
        private Expression x;

        /// <summary>
        /// Initializes a new instance of the SamplingStatsAccessor class.
        /// </summary>
        /// <param name="prop">the specified property</param>
        /// <param name="sstats">the specified expression</param>
        public SamplingStatsAccessor(Kind prop, Expression sstats)
        {
            this.property = prop;
            this.x = sstats;
        }

		/// <summary>
		/// Create and return a new pure expression by the specified simulation context.
		/// </summary>
		/// <param name="context">the specified simulation context</param>
		/// <returns>a new pure expression</returns>
		public override Expression Derivative(DataUnit context)
        {
            return new SamplingStatsAccessor(
                    this.property,
                    this.x.Derivative(context));
        }

		/// <summary>
		/// Create and return a new structured expression by the specified simulation context.
		/// </summary>
		/// <param name="context">the specified simulation context</param>
		/// <returns>a new structured expression</returns>
		public override Expression Gradient(DataUnit context)
        {
            return new SamplingStatsAccessor(
                    this.property,
                    this.x.Gradient(context));
        }

        /// <summary>
        /// Count is Sized for either stats kind. Minimum and maximum keep the element type, Sized
        /// for Weak and Optional for Global, while the mean, mean2, variance and deviation are
        /// always Optional. An unknown Kind gives Unknown.
        /// </summary>
        private TypeMask TypeAttr(Kind prop, TypeMask opt_x)
        {
            switch (prop)
            {
                case Kind.Value0:
                    if (TypeMask.IsWeak(opt_x))
                        return TypeMask.SizedNested;
                    if (TypeMask.IsGlobal(opt_x))
                        return TypeMask.SizedNested;
                    return CounterDefaults.Unknown;
                case Kind.Value1:
                    if (TypeMask.IsWeak(opt_x))
                        return TypeMask.SizedNested;
                    if (TypeMask.IsGlobal(opt_x))
                        return TypeMask.OptionalNested;
                    return CounterDefaults.Unknown;
                case Kind.Value2:
                    if (TypeMask.IsWeak(opt_x))
                        return TypeMask.SizedNested;
                    if (TypeMask.IsGlobal(opt_x))
                        return TypeMask.OptionalNested;
                    return CounterDefaults.Unknown;
                case Kind.Value3:
                    if (TypeMask.IsWeak(opt_x))
                        return TypeMask.OptionalNested;
                    if (TypeMask.IsGlobal(opt_x))
                        return TypeMask.OptionalNested;
                    return CounterDefaults.Unknown;
                case Kind.Value4:
                    if (TypeMask.IsWeak(opt_x))
                        return TypeMask.OptionalNested;
                    if (TypeMask.IsGlobal(opt_x))
                        return TypeMask.OptionalNested;
                    return CounterDefaults.Unknown;
                case Kind.Value5:
                    if (TypeMask.IsWeak(opt_x))
                        return TypeMask.OptionalNested;
                    if (TypeMask.IsGlobal(opt_x))
                        return TypeMask.OptionalNested;
                    return CounterDefaults.Unknown;
                case Kind.Value6:
                    if (TypeMask.IsWeak(opt_x))
                        return TypeMask.OptionalNested;
                    if (TypeMask.IsGlobal(opt_x))
                        return TypeMask.OptionalNested;
                    return CounterDefaults.Unknown;
                default:
                    return CounterDefaults.Unknown;
            }
        }

        /// <summary>
        /// Mirrors TypeAttr but throws when x is not a stats; an unrecognised Kind still returns
        /// Unknown instead of throwing.
        /// </summary>
        private TypeMask LeftTypeAttr(Kind prop, TypeMask opt_x)
        {
            switch (prop)
            {
                case Kind.Value0:
                    if (TypeMask.IsWeak(opt_x))
                        return TypeMask.SizedNested;
                    if (TypeMask.IsGlobal(opt_x))
                        return TypeMask.SizedNested;
                    throw new InvalidTermException(this.x, "Expected the SamplingStats instance");
                case Kind.Value1:
                    if (TypeMask.IsWeak(opt_x))
                        return TypeMask.SizedNested;
                    if (TypeMask.IsGlobal(opt_x))
                        return TypeMask.OptionalNested;
                    throw new InvalidTermException(this.x, "Expected the SamplingStats instance");
                case Kind.Value2:
                    if (TypeMask.IsWeak(opt_x))
                        return TypeMask.SizedNested;
                    if (TypeMask.IsGlobal(opt_x))
                        return TypeMask.OptionalNested;
                    throw new InvalidTermException(this.x, "Expected the SamplingStats instance");
                case Kind.Value3:
                    if (TypeMask.IsWeak(opt_x))
                        return TypeMask.OptionalNested;
                    if (TypeMask.IsGlobal(opt_x))
                        return TypeMask.OptionalNested;
                    throw new InvalidTermException(this.x, "Expected the SamplingStats instance");
                case Kind.Value4:
                    if (TypeMask.IsWeak(opt_x))
                        return TypeMask.OptionalNested;
                    if (TypeMask.IsGlobal(opt_x))
                        return TypeMask.OptionalNested;
                    throw new InvalidTermException(this.x, "Expected the SamplingStats instance");
                case Kind.Value5:
                    if (TypeMask.IsWeak(opt_x))
                        return TypeMask.OptionalNested;
                    if (TypeMask.IsGlobal(opt_x))
                        return TypeMask.OptionalNested;
                    throw new InvalidTermException(this.x, "Expected the SamplingStats instance");
                case Kind.Value6:
                    if (TypeMask.IsWeak(opt_x))
                        return TypeMask.OptionalNested;
                    if (TypeMask.IsGlobal(opt_x))
                        return TypeMask.OptionalNested;
                    throw new InvalidTermException(this.x, "Expected the SamplingStats instance");
                default:
                    return CounterDefaults.Unknown;
            }
        }

		/// <summary>
		/// Get an expression information for this node.
		/// </summary>
		/// <returns>an expression information</returns>
		public override Marker Simplify()
        {
            Marker i = this.x.Simplify();
            return new Marker(this.TypeAttr(this.property, i.Options()));
        }

		/// <summary>
		/// Get an expression information for this node as the left value.
		/// </summary>
		/// <returns>an expression information</returns>
		public override Marker Normalize()
        {
            Marker i = this.x.Normalize();
            return new Marker(this.LeftTypeAttr(this.property, i.Options()));
        }

        /// <summary>
        /// Translate an expression to a corresponded translation option.
        /// </summary>
        /// <param name="ident">the specified indentation</param>
        public override string Describe(string ident)
        {
            // The property call must name the bound value a, as OptionPropOf does.
            return string.Format("simulation.Bind({0}, function(a) {{ return {1}; }})",
                this.x.Describe(ident),
                this.OptionPropOf());
        }

        /// <summary>
        /// This switch, ToString and PropName must list the same Kind values in the same order, or
        /// an unlisted Kind throws here.
        /// </summary>
        private string OptionPropOf()
        {
            switch (this.property)
            {
                case Kind.Value0:
                    return "simulation.Return(TranslationOptionModule.SamplingStatsCount(a))";
                case Kind.Value1:
                    return "simulation.Return(TranslationOptionModule.SamplingStatsMinimum(a))";
                case Kind.Value2:
                    return "simulation.Return(TranslationOptionModule.SamplingStatsMaximum(a))";
                case Kind.Value3:
                    return "simulation.Return(TranslationOptionModule.SamplingStatsMean(a))";
                case Kind.Value4:
                    return "simulation.Return(TranslationOptionModule.SamplingStatsMean2(a))";
                case Kind.Value5:
                    return "simulation.Return(TranslationOptionModule.SamplingStatsVariance(a))";
                case Kind.Value6:
                    return "simulation.Return(TranslationOptionModule.SamplingStatsDeviation(a))";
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
            return new SamplingStatsAccessorCode(this, command);
        }

        /// <summary>
        /// Translate to an executable expression with the specified arguments.
        /// </summary>
        /// <param name="command">the command in which the expressin is used</param>
        /// <param name="args">the arguments passed to the expression</param>
        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes command, CodeExpression[] args)
        {
            return new SamplingStatsAccessorCode(this, command, args);
        }

        /// <summary>
        /// Return a string that represents the expression.
        /// </summary>
        /// <returns>a string</returns>
        public override string ToString()
        {
            switch (this.property)
            {
                case Kind.Value0:
                    return "SamplingStats.count(" + this.x + ")";
                case Kind.Value1:
                    return "SamplingStats.min(" + this.x + ")";
                case Kind.Value2:
                    return "SamplingStats.max(" + this.x + ")";
                case Kind.Value3:
                    return "SamplingStats.mean(" + this.x + ")";
                case Kind.Value4:
                    return "SamplingStats.mean2(" + this.x + ")";
                case Kind.Value5:
                    return "SamplingStats.variance(" + this.x + ")";
                case Kind.Value6:
                    return "SamplingStats.deviation(" + this.x + ")";
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// It represents a translator of the SamplingStats's property.
        /// </summary>
		protected class SamplingStatsAccessorCode : IRoundOperator, ICodeGenerator
        {
            private SamplingStatsAccessor _expression;
            private CodeExpression[] _args;

            /// <summary>
            /// Initialize an instance of the SamplingStatsAccessorCode class
            /// </summary>
            /// <param name="expression">the expression we are translating</param>
            /// <param name="command">the command</param>
            public SamplingStatsAccessorCode(SamplingStatsAccessor expression, SimulationCodeTypes command) : this(expression, command, null)
            {
            }

            /// <summary>
            /// Initialize an instance of the SamplingStatsAccessorCode class
            /// </summary>
            /// <param name="expression">the expression we are interested in</param>
            /// <param name="command">the executing command</param>
            /// <param name="args">the expression arguments</param>
            public SamplingStatsAccessorCode(SamplingStatsAccessor expression, SimulationCodeTypes command, CodeExpression[] args)
            {
                _expression = expression;
                _args = args;
            }

            /// <summary>
            /// The returned string is the CLR property name that gets emitted, so it must match a
            /// member of the runtime SamplingStats type.
            /// </summary>
            private string PropName()
            {
                switch (this._expression.property)
                {
                    case Kind.Value0:
                        return "Count";
                    case Kind.Value1:
                        return "Minimum";
                    case Kind.Value2:
                        return "Maximum";
                    case Kind.Value3:
                        return "Mean";
                    case Kind.Value4:
                        return "Mean2";
                    case Kind.Value5:
                        return "Variance";
                    case Kind.Value6:
                        return "Deviation";
                    default:
                        throw new InvalidOperationException();
                }
            }

            private CodeExpression Target(SimulationCodeTypes command)
            {
                // Resolves x's type again at render time to choose between the integer and
                // floating stats renderers; a mask that is neither Weak nor Global throws.
                TypeMask info = this._expression.x.Simplify().Options();
                ICodeGenerator sst;
                if (_args == null)
                    sst = this._expression.x.CreateExpression(command);
                else
                    sst = this._expression.x.CreateIndexedExpression(command, this._args);
                if (TypeMask.IsWeak(info))
                {
                    // A Weak stats renders through ISqrtOperator.Render3, the integer statistics
                    // form.
                    return ((ISqrtOperator)sst).Render3(command);
                }
                else if (TypeMask.IsGlobal(info))
                {
                    // A Global stats renders through IMultiplyOperator.Render4, the floating
                    // statistics form.
                    return ((IMultiplyOperator)sst).Render4(command);
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }

			/// <summary>
			/// Emits a property read on the stats object, for example stats.Mean.
			/// </summary>
			private CodeExpression PropertyExpression(SimulationCodeTypes command)
            {
                string pm = PropName();
                CodeExpression xid = Target(command);
                return new CodePropertyReferenceExpression(xid, pm);
            }

			/// <summary>
			/// Translate to a boolean C# expression.
			/// </summary>
			/// <param name="command">the command in which the expressin is used</param>
			/// <returns>a boolean C# expression</returns>
			public virtual CodeExpression RenderAlt(SimulationCodeTypes command)
            {
                // Converts the property value to a boolean.
                return ConvertHelper.ToBoolean(this.PropertyExpression(command));
            }

			/// <summary>
			/// Translate to a static integer C# expression.
			/// </summary>
			/// <param name="command">the command in which the expressin is used</param>
			/// <returns>a static integer C# expression</returns>
			public virtual CodeExpression RenderNegated(SimulationCodeTypes command)
            {
                // Converts the value to an integer; for a floating property such as Mean this goes
                // through ConvertHelper.ToInt32.
                return ConvertHelper.ToInt32(this.PropertyExpression(command));
            }

			/// <summary>
			/// Translate to a floating point C# expression.
			/// </summary>
			/// <param name="command">the command in which the expressin is used</param>
			/// <returns>a floating point C# expression</returns>
			public virtual CodeExpression Render5(SimulationCodeTypes command)
            {
                return ConvertHelper.ToDouble(this.PropertyExpression(command));
            }
        }
    }
}
