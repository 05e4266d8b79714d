/*
 * Reads one property of a timing-statistics value in the model language: it works out the call's
 * type from the type of its argument, writes the call as a simulation script, and builds the code
 * that reads the property. Simplify and Normalize both use IsTimingStats to check that the
 * argument is lazy or static. Simplify answers a wrong argument with an unknown marker, and
 * Normalize throws instead. CreateExpression and CreateIndexedExpression hand off to
 * TimingStatsFunctionCode, which renders the argument and then references the member named by
 * Properties, converted to a boolean, an integer or a real number as the caller asks.
 */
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
    /// A property of timing statistics: the count, the minimum, maximum and last values, the
    /// times of the minimum, maximum, start and last values, the sums, the means, the variance or
    /// the deviation.
    /// </summary>
    public class TimingStatsFunction : SamplingTermBase
    {
        /// <summary>
        /// Names and Properties are parallel tables indexed by the property cast to int: Names
        /// feeds ToString, and Properties feeds the script and the generated member reference. Both
        /// hold 14 entries, so the cast must fall in 0 to 13, and an entry added to one table needs
        /// its partner at the same index in the other.
        /// </summary>
        private static readonly string[] Names = { "count", "min", "max", "last", "minTime", "maxTime", "startTime", "lastTime", "sum", "sum2", "mean", "mean2", "variance", "deviation" };
        private static readonly string[] Properties = { "Count", "Minimum", "Maximum", "Last", "MinimumTime", "MaximumTime", "StartTime", "LastTime", "Sum", "Sum2", "Mean", "Mean2", "Variance", "Deviation" };

        private Grade property;
        private Expression x;

        public TimingStatsFunction(Grade prop, Expression tstats)
        {
            this.property = prop;
            this.x = tstats;
        }

        /// <summary>
        /// Derivative and Gradient keep the same property and apply the operation to the argument
        /// alone, so the result is another read of that property on the transformed argument.
        /// </summary>
        public override Expression Derivative(DataUnit context)
        {
            return new TimingStatsFunction(this.property, this.x.Derivative(context));
        }

        public override Expression Gradient(DataUnit context)
        {
            return new TimingStatsFunction(this.property, this.x.Gradient(context));
        }

        /// <summary>
        /// The count is an integer; the minimum, maximum and last value have the type of the
        /// values; everything else is a real number.
        /// </summary>
        private TypeMask ResultMask(TypeMask opt_x)
        {
            bool ints = TypeMask.IsLazy(opt_x);
            // This member gets SizedNested whatever the argument's type is.
            if (this.property == Grade.Value0)
                return TypeMask.SizedNested;
            // For these three members the lazy flag of the argument picks the mask: a lazy
            // argument gives SizedNested and any other gives OptionalNested.
            if (this.property == Grade.Value1 || this.property == Grade.Value2 || this.property == Grade.Value3)
                return ints ? TypeMask.SizedNested : TypeMask.OptionalNested;
            return TypeMask.OptionalNested;
        }

        private static bool IsTimingStats(TypeMask opt_x)
        {
            // A timing-statistics argument is recognised by its type options alone: a lazy or
            // static type passes, and anything else does not.
            return TypeMask.IsLazy(opt_x) || TypeMask.IsStatic(opt_x);
        }

        public override Marker Simplify()
        {
            TypeMask i = this.x.Simplify().Options();
            // This is the lenient check: an argument of the wrong type yields
            // CounterDefaults.Unknown rather than an error, while Normalize below throws
            // InvalidTermException naming the argument.
            return new Marker(IsTimingStats(i) ? this.ResultMask(i) : CounterDefaults.Unknown);
        }

        public override Marker Normalize()
        {
            TypeMask i = this.x.Normalize().Options();
            if (!IsTimingStats(i))
                throw new InvalidTermException(this.x, "Expected the TimingStats instance");
            return new Marker(this.ResultMask(i));
        }

        public override string Describe(string ident)
        {
            // The doubled braces escape the literal braces of the function body in string.Format.
            // For example, a property that casts to 8 reads Properties[8] and writes
            // TimingStatsSum(a) inside the bind of the argument's own script.
            return string.Format("simulation.Bind({0}, function(a) {{ return simulation.Return(TranslationOptionModule.TimingStats{1}(a)); }})",
                this.x.Describe(ident),
                Properties[(int)this.property]);
        }

        public override ICodeGenerator CreateExpression(SimulationCodeTypes command)
        {
            return new TimingStatsFunctionCode(this, command, null);
        }

        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes command, CodeExpression[] args)
        {
            return new TimingStatsFunctionCode(this, command, args);
        }

        public override string ToString()
        {
            // With the same cast to 8 this gives TimingStats.sum followed by the argument in
            // parentheses.
            return "TimingStats." + Names[(int)this.property] + "(" + this.x + ")";
        }

        /// <summary>
        /// Keeps the expression and the argument's indices until a Render method asks for code; the
        /// indices are null for an unindexed read.
        /// </summary>
        protected class TimingStatsFunctionCode : IRoundOperator, ICodeGenerator
        {
            private TimingStatsFunction _expression;
            private CodeExpression[] _args;

            public TimingStatsFunctionCode(TimingStatsFunction expression, SimulationCodeTypes command, CodeExpression[] args)
            {
                _expression = expression;
                _args = args;
            }

            private CodeExpression Target(SimulationCodeTypes command)
            {
                TypeMask info = this._expression.x.Simplify().Options();
                // A null args array picks the plain expression of the argument; otherwise the
                // indexed expression is built with the same indices.
                ICodeGenerator tst = _args == null
                    ? this._expression.x.CreateExpression(command)
                    : this._expression.x.CreateIndexedExpression(command, this._args);
                // The argument's generator is cast to the interface that matches its type: a lazy
                // value yields a pointer expression, and a static value renders directly. A type
                // that Normalize would reject throws here instead.
                if (TypeMask.IsLazy(info))
                {
                    return ((IRangeNode)tst).GetPointerExpression(command);
                }
                else if (TypeMask.IsStatic(info))
                {
                    return ((IAbsOperator)tst).Render(command);
                }
                throw new InvalidOperationException();
            }

            private CodeExpression PropertyExpression(SimulationCodeTypes command)
            {
                return new CodePropertyReferenceExpression(Target(command), Properties[(int)this._expression.property]);
            }

            public virtual CodeExpression RenderAlt(SimulationCodeTypes command)
            {
                // The three Render methods reference the same property and differ only in the
                // conversion they apply: boolean here, Int32 and Double below.
                return ConvertHelper.ToBoolean(this.PropertyExpression(command));
            }

            public virtual CodeExpression RenderNegated(SimulationCodeTypes command)
            {
                return ConvertHelper.ToInt32(this.PropertyExpression(command));
            }

            public virtual CodeExpression Render5(SimulationCodeTypes command)
            {
                return ConvertHelper.ToDouble(this.PropertyExpression(command));
            }
        }
    }
}
