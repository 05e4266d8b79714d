using System;
using System.CodeDom;
using System.Diagnostics;

using a;
using ExpressionSemantics;
using A;
using CodeExpressions;
using B;
using C;
using ExpressionTree;
using d;
using ExpressionCompilation;
using F;
using ExpressionErrors;

using App.Expressions;
using Blocks;
using BlockComputations;
using Expressions;
using TypedExpressions;
using TriangularParamExpressions;

namespace BlockExpressions
{
    /// <summary>
    /// Represents an application of the TimingStats.add function.
    /// </summary>
    public class TimingStatsAdd : ComputedExpression
    {
        /// <summary>
        /// The time.
        /// </summary>
        private Operand time;

        /// <summary>
        /// The value to add.
        /// </summary>
        private Operand value;

        /// <summary>
        /// The statistics.
        /// </summary>
        private Operand stats;

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public TimingStatsAdd (Operand time,
                               Operand value,
                               Operand stats)
        {
            // The operands are stored as given; every later operation builds new nodes from them
            // rather than changing these fields.
            this.time = time;
            this.value = value;
            this.stats = stats;
        }

        /// <summary>
        /// Each operand is translated with Translate, and a new node is built from the results, so
        /// the original tree stays untouched and can be translated again for another unit.
        /// </summary>
        public override Operand Translate (EvalContext unit)
        {
            return new TimingStatsAdd(time.Translate(unit),
                                      value.Translate(unit),
                                      stats.Translate(unit));
        }

        /// <summary>
        /// This mirrors Translate but passes TranslateDirect down to all three operands, so the
        /// caller's choice of path reaches the whole subtree.
        /// </summary>
        public override Operand TranslateDirect (EvalContext unit)
        {
            return new TimingStatsAdd(time.TranslateDirect(unit),
                                      value.TranslateDirect(unit),
                                      stats.TranslateDirect(unit));
        }

        /// <summary>
        /// Lenient shape table used by ResultKind. The time must be scalar, and the stats shape
        /// then decides the rule for the value. Integer stats accept only an integer value and stay
        /// IntegerTimingStats. Double stats accept any scalar value and stay DoubleTimingStats.
        /// Every other combination gives ComputationNothing.Undefined instead of an error. For
        /// example, a scalar time with integer stats and a value that fails IsInteger yields
        /// Undefined.
        /// </summary>
        private ActionShape InferShape (ActionShape timeShape, ActionShape valueShape, ActionShape statsShape)
        {
            // The time check comes first; a non-scalar time returns Undefined without looking at
            // the other two shapes.
            if (ActionShape.IsScalar(timeShape))
            {
                if (ActionShape.IsIntegerTimingStats(statsShape))
                {
                    if (ActionShape.IsInteger(valueShape))
                    {
                        return ActionShape.IntegerTimingStats;
                    }
                    // The stats are integer but the value is not an integer, so no result shape
                    // exists.
                    return ComputationNothing.Undefined;
                }
                // Double stats get the looser value rule: any scalar value is accepted.
                if (ActionShape.IsDoubleTimingStats(statsShape))
                {
                    if (ActionShape.IsScalar(valueShape))
                    {
                        return ActionShape.DoubleTimingStats;
                    }
                    return ComputationNothing.Undefined;
                }
                // The third operand is neither kind of timing stats.
                return ComputationNothing.Undefined;
            }
            return ComputationNothing.Undefined;
        }

        /// <summary>
        /// Same decision tree as InferShape, kept branch for branch in step with it, but every
        /// failing branch throws a CompilationError attached to the operand at fault. Because the
        /// time is tested before the stats, and the stats before the value, an expression with
        /// several bad arguments reports only the first failure in that order.
        /// </summary>
        private ActionShape InferShapeChecked (ActionShape timeShape, ActionShape valueShape, ActionShape statsShape)
        {
            if (ActionShape.IsScalar(timeShape))
            {
                if (ActionShape.IsIntegerTimingStats(statsShape))
                {
                    if (ActionShape.IsInteger(valueShape))
                    {
                        return ActionShape.IntegerTimingStats;
                    }
                    // The error is pinned to the value operand, because the stats shape has
                    // already fixed which value kind is required.
                    throw new CompilationError(value, "Expected the second argument to be an integer expression");
                }
                if (ActionShape.IsDoubleTimingStats(statsShape))
                {
                    if (ActionShape.IsScalar(valueShape))
                    {
                        return ActionShape.DoubleTimingStats;
                    }
                    throw new CompilationError(value, "Expected the second argument to be a scalar expression");
                }
                // A scalar time with a non-stats third argument is reported against the stats
                // operand.
                throw new CompilationError(stats, "Expected the third argument to be a TimingStats expression");
            }
            // Reached only when the time is not scalar, whatever the other two shapes are.
            throw new CompilationError(time, "Expected the first argument to be a scalar expression");
        }

        /// <summary>
        /// Asks each operand for its lenient kind and feeds the shapes to InferShape, so a badly
        /// typed expression yields a TypeRef over Undefined rather than an exception.
        /// </summary>
        public override TypeRef ResultKind ()
        {
            TypeRef timeType = time.ResultKind();
            TypeRef valueType = value.ResultKind();
            TypeRef statsType = stats.ResultKind();
            return new TypeRef(InferShape(timeType.GetShape(), valueType.GetShape(), statsType.GetShape()));
        }

        /// <summary>
        /// The operands' RequireKind calls run first, in the order time, value, stats. Any error
        /// inside an operand is therefore thrown before this node's own argument checks in
        /// InferShapeChecked.
        /// </summary>
        public override TypeRef RequireKind ()
        {
            TypeRef timeType = time.RequireKind();
            TypeRef valueType = value.RequireKind();
            TypeRef statsType = stats.RequireKind();
            return new TypeRef(InferShapeChecked(timeType.GetShape(), valueType.GetShape(), statsType.GetShape()));
        }

        /// <summary>
        /// Builds three nested Bind calls in argument order, binding the time to t, the value to a
        /// and the stats to st. The innermost body returns TimingStatsAdd(t, a, st). Every operand
        /// script is produced with the same id.
        /// </summary>
        public override string ToScript (string id)
        {
            // Doubled braces are literal braces under string.Format. Only {0}, {1} and {2} are
            // replaced, by the time, value and stats scripts.
            return string.Format("simulation.Bind({0}, function(t) {{ \r\n  return simulation.Bind({1}, function(a) {{ \r\n    return simulation.Bind({2}, function(st) {{ \r\n       return simulation.Return(TranslationOptionModule.TimingStatsAdd(t, a, st)); \r\n    }}); \r\n  }}); \r\n}})", time.ToScript(id), value.ToScript(id), stats.ToScript(id));
        }

        /// <summary>
        /// The builder gets no argument array, so it later calls the operands' parameterless
        /// CreateCodeExpression.
        /// </summary>
        public override ValueExpression CreateCodeExpression ()
        {
            return new AddCodeBuilder(this);
        }

        /// <summary>
        /// The same args array is passed on, through the builder, to the code builders of all three
        /// operands.
        /// </summary>
        public override ValueExpression CreateCodeExpression (CodeExpression[] args)
        {
            return new AddCodeBuilder(this, args);
        }

        /// <summary>
        /// The text comes from the operands' own ToString, so nested expressions print recursively.
        /// </summary>
        public override string ToString ()
        {
            return "TimingStats.add(" + time + ", " + value + ", " + stats + ")";
        }

        /// <summary>
        /// Produces the code for adding a value to the statistics.
        /// </summary>
        protected class AddCodeBuilder : CodeBuilderStatsBase, ValueExpression, StatsValueCodeBuilder
        {
            /// <summary>
            /// Keeps the owning node so the builder can read its private operands, which a nested
            /// class is allowed to do.
            /// </summary>
            private TimingStatsAdd owner;

            /// <summary>
            /// Null means the parameterless overloads are used on the operands; otherwise this
            /// array goes to each operand's builder.
            /// </summary>
            private CodeExpression[] args;

            /// <summary>
            /// Delegates with a null args array, which selects the parameterless path in every
            /// helper below.
            /// </summary>
            public AddCodeBuilder (TimingStatsAdd owner) : this(owner, null)
            {
            }

            public AddCodeBuilder (TimingStatsAdd owner, CodeExpression[] args)
            {
                this.owner = owner;
                this.args = args;
            }

            /// <summary>
            /// Emits statsCode.Add(timeCode, valueCode). The stats object comes from
            /// StatsBuilder().ToCodeDom() and the value from ToValueCode(). This differs from
            /// ToCodeDomValue both in the stats builder interface and in how the value is rendered.
            /// </summary>
            public virtual CodeExpression ToCodeDom ()
            {
                CodeExpression statsCode = StatsBuilder().ToCodeDom();
                CodeExpression timeCode = TimeArgument().ToCodeDom();
                CodeExpression valueCode = ValueArgument().ToValueCode();
                return new CodeMethodInvokeExpression(statsCode, "Add", timeCode, valueCode);
            }

            /// <summary>
            /// The counterpart of ToCodeDom. The stats come from
            /// StatsValueBuilder().ToCodeDomValue(), and the value is rendered with ToCodeDom
            /// rather than ToValueCode; the time is rendered the same way in both methods.
            /// </summary>
            public virtual CodeExpression ToCodeDomValue ()
            {
                CodeExpression statsCode = StatsValueBuilder().ToCodeDomValue();
                CodeExpression timeCode = TimeArgument().ToCodeDom();
                CodeExpression valueCode = ValueArgument().ToCodeDom();
                return new CodeMethodInvokeExpression(statsCode, "Add", timeCode, valueCode);
            }

            /// <summary>
            /// A new operand builder is created on every call. The cast throws InvalidCastException
            /// if the time operand's builder is not an ArgumentExpression.
            /// </summary>
            private ArgumentExpression TimeArgument ()
            {
                return (ArgumentExpression)(args != null ? owner.time.CreateCodeExpression(args) : owner.time.CreateCodeExpression());
            }

            /// <summary>
            /// This works the same way as TimeArgument, for the value operand.
            /// </summary>
            private ArgumentExpression ValueArgument ()
            {
                return (ArgumentExpression)(args != null ? owner.value.CreateCodeExpression(args) : owner.value.CreateCodeExpression());
            }

            /// <summary>
            /// The cast only succeeds when the stats operand's builder derives from
            /// CodeBuilderStatsBase, which is what ToCodeDom depends on.
            /// </summary>
            private CodeBuilderStatsBase StatsBuilder ()
            {
                return (CodeBuilderStatsBase)(args != null ? owner.stats.CreateCodeExpression(args) : owner.stats.CreateCodeExpression());
            }

            /// <summary>
            /// The cast only succeeds when the stats operand's builder implements
            /// StatsValueCodeBuilder, which ToCodeDomValue requires.
            /// </summary>
            private StatsValueCodeBuilder StatsValueBuilder ()
            {
                return (StatsValueCodeBuilder)(args != null ? owner.stats.CreateCodeExpression(args) : owner.stats.CreateCodeExpression());
            }
        }
    }

    /// <summary>
    /// Represents an access to a property of the TimingStats value.
    /// </summary>
    public class TimingStatsAccessor : ComputedExpression
    {
        /// <summary>
        /// Selects which statistic is read. It is copied unchanged through translation and drives
        /// every switch in this class.
        /// </summary>
        private TimingStatsField field;

        /// <summary>
        /// The expression that yields the timing statistics; it is the only operand that gets
        /// translated.
        /// </summary>
        private Operand stats;

        public TimingStatsAccessor (TimingStatsField field, Operand stats)
        {
            this.field = field;
            this.stats = stats;
        }

        /// <summary>
        /// Only the stats operand is translated; the field choice passes to the new node as it is.
        /// </summary>
        public override Operand Translate (EvalContext unit)
        {
            return new TimingStatsAccessor(field, stats.Translate(unit));
        }

        public override Operand TranslateDirect (EvalContext unit)
        {
            return new TimingStatsAccessor(field, stats.TranslateDirect(unit));
        }

        /// <summary>
        /// Maps the field and stats shape to a result shape. Count is always Integer. Minimum,
        /// Maximum and Last follow the element kind, giving Integer for integer stats and Double
        /// for double stats. The time fields and the moment fields (sum, mean, variance, deviation)
        /// are always Double. For example, Maximum over IntegerTimingStats gives Integer, while
        /// Mean over the same stats gives Double. A shape that is neither kind of stats gives
        /// Undefined.
        /// </summary>
        private ActionShape InferShape (ActionShape statsShape)
        {
            switch (field)
            {
                // Both kinds of stats give an Integer count.
                case TimingStatsField.Count:
                    if (ActionShape.IsIntegerTimingStats(statsShape))
                    {
                        return ActionShape.Integer;
                    }
                    if (ActionShape.IsDoubleTimingStats(statsShape))
                    {
                        return ActionShape.Integer;
                    }
                    return ComputationNothing.Undefined;
                case TimingStatsField.Minimum:
                case TimingStatsField.Maximum:
                case TimingStatsField.Last:
                    if (ActionShape.IsIntegerTimingStats(statsShape))
                    {
                        return ActionShape.Integer;
                    }
                    if (ActionShape.IsDoubleTimingStats(statsShape))
                    {
                        return ActionShape.Double;
                    }
                    return ComputationNothing.Undefined;
                // These fields are Double even over integer stats, so an integer-stats Sum is
                // still reported as Double.
                case TimingStatsField.MinimumTime:
                case TimingStatsField.MaximumTime:
                case TimingStatsField.StartTime:
                case TimingStatsField.LastTime:
                case TimingStatsField.Sum:
                case TimingStatsField.Sum2:
                case TimingStatsField.Mean:
                case TimingStatsField.Mean2:
                case TimingStatsField.Variance:
                case TimingStatsField.Deviation:
                    if (ActionShape.IsIntegerTimingStats(statsShape))
                    {
                        return ActionShape.Double;
                    }
                    if (ActionShape.IsDoubleTimingStats(statsShape))
                    {
                        return ActionShape.Double;
                    }
                    return ComputationNothing.Undefined;
                // A field outside the listed cases gets no shape instead of an error.
                default:
                    return ComputationNothing.Undefined;
            }
        }

        /// <summary>
        /// Same table as InferShape, but a shape that is not timing stats throws a CompilationError
        /// pinned to the stats operand. The switch structure has to stay identical to InferShape so
        /// that the two kinds agree whenever the input is valid.
        /// </summary>
        private ActionShape InferShapeChecked (ActionShape statsShape)
        {
            switch (field)
            {
                case TimingStatsField.Count:
                    if (ActionShape.IsIntegerTimingStats(statsShape))
                    {
                        return ActionShape.Integer;
                    }
                    if (ActionShape.IsDoubleTimingStats(statsShape))
                    {
                        return ActionShape.Integer;
                    }
                    throw new CompilationError(stats, "Expected the TimingStats instance");
                case TimingStatsField.Minimum:
                case TimingStatsField.Maximum:
                case TimingStatsField.Last:
                    if (ActionShape.IsIntegerTimingStats(statsShape))
                    {
                        return ActionShape.Integer;
                    }
                    if (ActionShape.IsDoubleTimingStats(statsShape))
                    {
                        return ActionShape.Double;
                    }
                    throw new CompilationError(stats, "Expected the TimingStats instance");
                case TimingStatsField.MinimumTime:
                case TimingStatsField.MaximumTime:
                case TimingStatsField.StartTime:
                case TimingStatsField.LastTime:
                case TimingStatsField.Sum:
                case TimingStatsField.Sum2:
                case TimingStatsField.Mean:
                case TimingStatsField.Mean2:
                case TimingStatsField.Variance:
                case TimingStatsField.Deviation:
                    if (ActionShape.IsIntegerTimingStats(statsShape))
                    {
                        return ActionShape.Double;
                    }
                    if (ActionShape.IsDoubleTimingStats(statsShape))
                    {
                        return ActionShape.Double;
                    }
                    throw new CompilationError(stats, "Expected the TimingStats instance");
                // Unlike GetReturnScript, ToString and PropertyCode, which throw on an unlisted
                // field, this default returns Undefined.
                default:
                    return ComputationNothing.Undefined;
            }
        }

        /// <summary>
        /// Lenient path: the operand's ResultKind shape goes through InferShape.
        /// </summary>
        public override TypeRef ResultKind ()
        {
            TypeRef statsType = stats.ResultKind();
            return new TypeRef(InferShape(statsType.GetShape()));
        }

        /// <summary>
        /// Strict path: the operand's own RequireKind errors come first, then this node's stats
        /// check.
        /// </summary>
        public override TypeRef RequireKind ()
        {
            TypeRef statsType = stats.RequireKind();
            return new TypeRef(InferShapeChecked(statsType.GetShape()));
        }

        /// <summary>
        /// Binds the stats result to a parameter named a. GetReturnScript refers to that same name,
        /// so the two strings must change together.
        /// </summary>
        public override string ToScript (string id)
        {
            return string.Format("simulation.Bind({0}, function(a) {{ return {1}; }})", stats.ToScript(id), GetReturnScript());
        }

        /// <summary>
        /// Each field maps to a TranslationOptionModule function named TimingStats plus the field
        /// name, applied to the bound variable a. An unlisted field throws
        /// InvalidOperationException.
        /// </summary>
        private string GetReturnScript ()
        {
            switch (field)
            {
                case TimingStatsField.Count:
                    return "simulation.Return(TranslationOptionModule.TimingStatsCount(a))";
                case TimingStatsField.Minimum:
                    return "simulation.Return(TranslationOptionModule.TimingStatsMinimum(a))";
                case TimingStatsField.Maximum:
                    return "simulation.Return(TranslationOptionModule.TimingStatsMaximum(a))";
                case TimingStatsField.Last:
                    return "simulation.Return(TranslationOptionModule.TimingStatsLast(a))";
                case TimingStatsField.MinimumTime:
                    return "simulation.Return(TranslationOptionModule.TimingStatsMinimumTime(a))";
                case TimingStatsField.MaximumTime:
                    return "simulation.Return(TranslationOptionModule.TimingStatsMaximumTime(a))";
                case TimingStatsField.StartTime:
                    return "simulation.Return(TranslationOptionModule.TimingStatsStartTime(a))";
                case TimingStatsField.LastTime:
                    return "simulation.Return(TranslationOptionModule.TimingStatsLastTime(a))";
                case TimingStatsField.Sum:
                    return "simulation.Return(TranslationOptionModule.TimingStatsSum(a))";
                case TimingStatsField.Sum2:
                    return "simulation.Return(TranslationOptionModule.TimingStatsSum2(a))";
                case TimingStatsField.Mean:
                    return "simulation.Return(TranslationOptionModule.TimingStatsMean(a))";
                case TimingStatsField.Mean2:
                    return "simulation.Return(TranslationOptionModule.TimingStatsMean2(a))";
                case TimingStatsField.Variance:
                    return "simulation.Return(TranslationOptionModule.TimingStatsVariance(a))";
                case TimingStatsField.Deviation:
                    return "simulation.Return(TranslationOptionModule.TimingStatsDeviation(a))";
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// The builder reaches the stats operand through its owner, and builds the stats code only
        /// when a property reference is requested.
        /// </summary>
        public override ValueExpression CreateCodeExpression ()
        {
            return new TimingStatsCodeBuilder(this);
        }

        public override ValueExpression CreateCodeExpression (CodeExpression[] args)
        {
            return new TimingStatsCodeBuilder(this, args);
        }

        /// <summary>
        /// The script-facing names are shortened or lower-cased; for example Minimum prints as min
        /// and MaximumTime as maxTime. An unlisted field throws.
        /// </summary>
        public override string ToString ()
        {
            switch (field)
            {
                case TimingStatsField.Count:
                    return "TimingStats.count(" + stats + ")";
                case TimingStatsField.Minimum:
                    return "TimingStats.min(" + stats + ")";
                case TimingStatsField.Maximum:
                    return "TimingStats.max(" + stats + ")";
                case TimingStatsField.Last:
                    return "TimingStats.last(" + stats + ")";
                case TimingStatsField.MinimumTime:
                    return "TimingStats.minTime(" + stats + ")";
                case TimingStatsField.MaximumTime:
                    return "TimingStats.maxTime(" + stats + ")";
                case TimingStatsField.StartTime:
                    return "TimingStats.startTime(" + stats + ")";
                case TimingStatsField.LastTime:
                    return "TimingStats.lastTime(" + stats + ")";
                case TimingStatsField.Sum:
                    return "TimingStats.sum(" + stats + ")";
                case TimingStatsField.Sum2:
                    return "TimingStats.sum2(" + stats + ")";
                case TimingStatsField.Mean:
                    return "TimingStats.mean(" + stats + ")";
                case TimingStatsField.Mean2:
                    return "TimingStats.mean2(" + stats + ")";
                case TimingStatsField.Variance:
                    return "TimingStats.variance(" + stats + ")";
                case TimingStatsField.Deviation:
                    return "TimingStats.deviation(" + stats + ")";
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Produces the code for getting the statistics property.
        /// </summary>
        protected class TimingStatsCodeBuilder : ArgumentExpression, ValueExpression
        {
            /// <summary>
            /// Gives the builder access to the field and the stats operand of the accessor that
            /// created it.
            /// </summary>
            private TimingStatsAccessor owner;

            /// <summary>
            /// When not null, this array is passed to the stats operand's CreateCodeExpression;
            /// otherwise the parameterless overload is used.
            /// </summary>
            private CodeExpression[] args;

            public TimingStatsCodeBuilder (TimingStatsAccessor owner) : this(owner, null)
            {
            }

            public TimingStatsCodeBuilder (TimingStatsAccessor owner, CodeExpression[] args)
            {
                this.owner = owner;
                this.args = args;
            }

            /// <summary>
            /// All three renderings share PropertyCode and differ only in the Moments wrapper:
            /// Store here, Extract for the value and Lift for the CodeDom form.
            /// </summary>
            public virtual CodeExpression ToSetterCode ()
            {
                return Moments.Store(PropertyCode());
            }

            public virtual CodeExpression ToValueCode ()
            {
                return Moments.Extract(PropertyCode());
            }

            /// <summary>
            /// Lifts the property reference with Moments.Lift for callers that want the CodeDom
            /// form rather than the plain value.
            /// </summary>
            public virtual CodeExpression ToCodeDom ()
            {
                return Moments.Lift(PropertyCode());
            }

            /// <summary>
            /// Builds a CodePropertyReferenceExpression of the form stats.Property. The property
            /// name equals the enum member name, so Sum2 reads the Sum2 property of the stats
            /// object.
            /// </summary>
            private CodeExpression PropertyCode ()
            {
                // The variable starts as null, but every path that leaves the switch has assigned
                // it, because the default case throws.
                string name = null;
                switch (owner.field)
                {
                    case TimingStatsField.Count:
                        name = "Count";
                        break;
                    case TimingStatsField.Minimum:
                        name = "Minimum";
                        break;
                    case TimingStatsField.Maximum:
                        name = "Maximum";
                        break;
                    case TimingStatsField.Last:
                        name = "Last";
                        break;
                    case TimingStatsField.MinimumTime:
                        name = "MinimumTime";
                        break;
                    case TimingStatsField.MaximumTime:
                        name = "MaximumTime";
                        break;
                    case TimingStatsField.StartTime:
                        name = "StartTime";
                        break;
                    case TimingStatsField.LastTime:
                        name = "LastTime";
                        break;
                    case TimingStatsField.Sum:
                        name = "Sum";
                        break;
                    case TimingStatsField.Sum2:
                        name = "Sum2";
                        break;
                    case TimingStatsField.Mean:
                        name = "Mean";
                        break;
                    case TimingStatsField.Mean2:
                        name = "Mean2";
                        break;
                    case TimingStatsField.Variance:
                        name = "Variance";
                        break;
                    case TimingStatsField.Deviation:
                        name = "Deviation";
                        break;
                    default:
                        throw new InvalidOperationException();
                }
                // StatsCode is evaluated here, after the name is resolved, so an unlisted field
                // fails before any operand builder is created.
                return new CodePropertyReferenceExpression(StatsCode(), name);
            }

            /// <summary>
            /// Chooses how to render the stats object from the operand's lenient ResultKind shape.
            /// Integer stats use CodeBuilderStatsBase.ToCodeDom, double stats use
            /// StatsValueCodeBuilder.ToCodeDomValue, and any other shape throws
            /// InvalidOperationException rather than a CompilationError.
            /// </summary>
            private CodeExpression StatsCode ()
            {
                ActionShape shape = owner.stats.ResultKind().GetShape();
                // The builder is created before the shape test, so it is built even when the shape
                // turns out to be invalid and the method throws.
                ValueExpression builder = args != null ? owner.stats.CreateCodeExpression(args) : owner.stats.CreateCodeExpression();
                if (ActionShape.IsIntegerTimingStats(shape))
                {
                    return ((CodeBuilderStatsBase)builder).ToCodeDom();
                }
                if (ActionShape.IsDoubleTimingStats(shape))
                {
                    return ((StatsValueCodeBuilder)builder).ToCodeDomValue();
                }
                throw new InvalidOperationException();
            }
        }
    }

    /// <summary>
    /// Represents an access to the transact attribute.
    /// </summary>
    public class TransactAttribute : ComputedExpression
    {
        /// <summary>
        /// Null when built from the name alone; Translate and TranslateDirect store the unit they
        /// receive here.
        /// </summary>
        private EvalContext context;

        /// <summary>
        /// The attribute name; ToScript and ToString insert it as it is.
        /// </summary>
        private string name;

        public TransactAttribute (string name)
        {
            context = null;
            this.name = name;
        }

        public TransactAttribute (EvalContext context, string name)
        {
            this.context = context;
            this.name = name;
        }

        /// <summary>
        /// Both translation paths ignore any context already held and return a new node bound to
        /// the given unit, since there is no operand to translate.
        /// </summary>
        public override Operand Translate (EvalContext unit)
        {
            return new TransactAttribute(unit, name);
        }

        public override Operand TranslateDirect (EvalContext unit)
        {
            return new TransactAttribute(unit, name);
        }

        /// <summary>
        /// There are no operands, so the lenient and strict kinds are always Attribute and
        /// RequireKind never throws.
        /// </summary>
        public override TypeRef ResultKind ()
        {
            return new TypeRef(ActionShape.Attribute);
        }

        public override TypeRef RequireKind ()
        {
            return new TypeRef(ActionShape.Attribute);
        }

        /// <summary>
        /// The id argument is not used. The attribute name goes verbatim into the TransactAttribute
        /// call.
        /// </summary>
        public override string ToScript (string id)
        {
            return string.Format("simulation.Return (TranslationOptionModule.TransactAttribute ({0}))", name);
        }

        public override ValueExpression CreateCodeExpression ()
        {
            return new TransactAttributeCodeBuilder(this);
        }

        public override ValueExpression CreateCodeExpression (CodeExpression[] args)
        {
            return new TransactAttributeCodeBuilder(this, args);
        }

        public override string ToString ()
        {
            return "transact." + name;
        }

        /// <summary>
        /// Produces the code for accessing the transact attribute.
        /// </summary>
        protected class TransactAttributeCodeBuilder : ArgumentExpression, ValueExpression
        {
            /// <summary>
            /// Only the name is kept; the builder needs nothing else from its owner.
            /// </summary>
            private string name;

            public TransactAttributeCodeBuilder (TransactAttribute owner)
            {
                name = owner.name;
            }

            /// <summary>
            /// The args array is accepted for the shared factory signature but not used, because
            /// the attribute has no operands to pass it to.
            /// </summary>
            public TransactAttributeCodeBuilder (TransactAttribute owner, CodeExpression[] args)
            {
                name = owner.name;
            }

            /// <summary>
            /// Each rendering hands the attribute name to AttributeCode: Lift for the CodeDom form,
            /// Extract for the value and Store for the setter.
            /// </summary>
            public virtual CodeExpression ToCodeDom ()
            {
                return AttributeCode.Lift(name);
            }

            public virtual CodeExpression ToValueCode ()
            {
                return AttributeCode.Extract(name);
            }

            public virtual CodeExpression ToSetterCode ()
            {
                return AttributeCode.Store(name);
            }
        }
    }

    /// <summary>
    /// Represents an application of the transactBarrier function.
    /// </summary>
    public class TransactBarrier : ExpressionTranslator
    {
        /// <summary>
        /// Static and shared by every barrier and by both translation paths, so each translation
        /// takes a new number. Post-increment makes the first space "(transact-barrier-1)".
        /// </summary>
        private static long counter = 1L;

        private Operand operand;

        public TransactBarrier (Operand operand)
        {
            this.operand = operand;
        }

        /// <summary>
        /// Creates a named space "(transact-barrier-N)" under the unit's space and a "(value)" unit
        /// inside it, and registers that unit as a sub-unit of the caller's unit. Its computation
        /// is a ReferenceComputation on the unit's own reference, wrapping a stream-side
        /// TransactBarrier over the lifted operand. The caller only ever sees the wrapper around
        /// the new unit.
        /// </summary>
        public override Operand Translate (EvalContext unit)
        {
            Space space = unit.Space;
            long id = counter++;
            EvalContext value = new NamedSpace(space, "(transact-barrier-" + id + ")").GetUnits().Create("(value)");
            // Registering the unit as a sub-unit ties it to the caller; only the wrapper returned
            // below points to it otherwise.
            unit.GetSubUnits().Add(value);
            value.SetComputation(new ReferenceComputation(value.GetReference(), new global::StreamAndUnlinkExpressions.TransactBarrier(new ComputationLift(operand))));
            return new ExpressionWrapper(value);
        }

        /// <summary>
        /// Same space and unit setup as Translate, but the barrier is set directly over the raw
        /// operand, with no ReferenceComputation and no ComputationLift. This path also uses up a
        /// number from the shared counter.
        /// </summary>
        public override Operand TranslateDirect (EvalContext unit)
        {
            Space space = unit.Space;
            long id = counter++;
            EvalContext value = new NamedSpace(space, "(transact-barrier-" + id + ")").GetUnits().Create("(value)");
            unit.GetSubUnits().Add(value);
            value.SetComputation(new global::StreamAndUnlinkExpressions.TransactBarrier(operand));
            return new ExpressionWrapper(value);
        }

        public override string ToString ()
        {
            return "transactBarrier(" + operand + ")";
        }
    }

    /// <summary>
    /// Represents an application of the TransactCounter.count function within the transact space.
    /// </summary>
    public class TransactCounterCount : ComputedExpression
    {
        private Operand counter;

        public TransactCounterCount (Operand counter)
        {
            this.counter = counter;
        }

        /// <summary>
        /// Inside a transact space this path yields the translated integer constant 0, and the
        /// counter operand is not used. The assertion records that only a transact space is
        /// expected here.
        /// </summary>
        public override Operand Translate (EvalContext unit)
        {
            Trace.Assert(unit.Space.IsTransactSpace, "unit.Space.IsTransactSpace");
            return new IntConstantExpression(0).Translate(unit);
        }

        /// <summary>
        /// The direct path keeps the count node and translates only its counter operand.
        /// </summary>
        public override Operand TranslateDirect (EvalContext unit)
        {
            Trace.Assert(unit.Space.IsTransactSpace, "unit.Space.IsTransactSpace");
            return new TransactCounterCount(counter.TranslateDirect(unit));
        }

        /// <summary>
        /// Integer when the operand's shape is a TransactCounter; otherwise TypeRef.Unknown rather
        /// than an Undefined shape.
        /// </summary>
        public override TypeRef ResultKind ()
        {
            if (ActionShape.IsTransactCounter(counter.ResultKind().GetShape()))
            {
                return new TypeRef(ActionShape.Integer);
            }
            return TypeRef.Unknown;
        }

        /// <summary>
        /// Same check as ResultKind, but a non-counter operand throws a CompilationError on the
        /// operand.
        /// </summary>
        public override TypeRef RequireKind ()
        {
            if (ActionShape.IsTransactCounter(counter.RequireKind().GetShape()))
            {
                return new TypeRef(ActionShape.Integer);
            }
            throw new CompilationError(counter, "Expected the TransactCounter entity");
        }

        /// <summary>
        /// Binds the counter to r and returns TransactCounterCountBlockExpression(r). The line
        /// breaks here are plain \n, unlike the \r\n used by TimingStatsAdd.
        /// </summary>
        public override string ToScript (string id)
        {
            return string.Format("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.TransactCounterCountBlockExpression (r));\n}})", counter.ToScript(id));
        }

        public override ValueExpression CreateCodeExpression ()
        {
            return new TransactCounterCountCodeBuilder(this);
        }

        public override ValueExpression CreateCodeExpression (CodeExpression[] args)
        {
            return new TransactCounterCountCodeBuilder(this, args);
        }

        public override string ToString ()
        {
            return "TransactCounter.count(" + counter + ")";
        }

        /// <summary>
        /// Produces the code for getting the counter value.
        /// </summary>
        protected class TransactCounterCountCodeBuilder : ArgumentExpression, ValueExpression
        {
            /// <summary>
            /// Created eagerly in the constructor. The cast throws InvalidCastException right away
            /// if the counter's builder is not an ExpressionHandle.
            /// </summary>
            private ExpressionHandle handle;

            public TransactCounterCountCodeBuilder (TransactCounterCount owner)
            {
                handle = (ExpressionHandle)owner.counter.CreateCodeExpression();
            }

            public TransactCounterCountCodeBuilder (TransactCounterCount owner, CodeExpression[] args)
            {
                handle = (ExpressionHandle)owner.counter.CreateCodeExpression(args);
            }

            /// <summary>
            /// The plain value from CounterCountCode is the base form; the CodeDom and setter forms
            /// wrap it with Moments.Lift and Moments.Store. The rate builder layers these the other
            /// way round.
            /// </summary>
            public virtual CodeExpression ToCodeDom ()
            {
                return Moments.Lift(ToValueCode());
            }

            public virtual CodeExpression ToValueCode ()
            {
                return CounterCountCode.Create(handle);
            }

            public virtual CodeExpression ToSetterCode ()
            {
                return Moments.Store(ToValueCode());
            }
        }
    }

    /// <summary>
    /// Represents an application of the TransactCounter.count function outside the transact space.
    /// </summary>
    public class NestedTransactCounterCount : ExpressionTranslator
    {
        /// <summary>
        /// Static and per class, left at its default of 0, so the first space made here is
        /// "(transact-counter-count-0)". The barrier and transfer counters start at 1 instead.
        /// </summary>
        private static long counter;

        private Operand operand;

        public NestedTransactCounterCount (Operand operand)
        {
            this.operand = operand;
        }

        /// <summary>
        /// Like the in-transact variant, Translate yields the integer constant 0. The assertion
        /// accepts any non-transact space, or a transact space that is a nested transact sub-space.
        /// </summary>
        public override Operand Translate (EvalContext unit)
        {
            Trace.Assert(!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            return new IntConstantExpression(0).Translate(unit);
        }

        /// <summary>
        /// Creates a derived space "(transact-counter-count-N)" with a "(value)" unit and registers
        /// it under the caller's unit. The unit is marked Dynamic and computed by the stream-side
        /// TransactCounterCount over the untranslated operand.
        /// </summary>
        public override Operand TranslateDirect (EvalContext unit)
        {
            Trace.Assert(!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            Space space = unit.Space;
            long id = counter++;
            EvalContext value = new DerivedSpace(space, "(transact-counter-count-" + id + ")").GetUnits().Create("(value)");
            unit.GetSubUnits().Add(value);
            // The kind is set before the computation is attached; the nested rate, total count and
            // triangular stream nodes follow the same order.
            value.SetKind(ScalarKind.Dynamic);
            value.SetComputation(new global::StreamAndUnlinkExpressions.TransactCounterCount(operand));
            return new ExpressionWrapper(value);
        }

        public override string ToString ()
        {
            return "TransactCounter.count(" + operand + ")";
        }
    }

    /// <summary>
    /// Chooses the way of translating the TransactCounter.count function.
    /// </summary>
    public class TransactCounterCountDispatcher : ExpressionTranslator
    {
        private Operand operand;

        public TransactCounterCountDispatcher (Operand operand)
        {
            this.operand = operand;
        }

        /// <summary>
        /// The order of the tests matters. A transact space is tested first and goes to the
        /// in-transact node, even if it is also a nested transact sub-space. A nested sub-space
        /// that is not transact gets an error operand. Every other space goes to the nested node,
        /// which builds its own derived unit.
        /// </summary>
        public override Operand Translate (EvalContext unit)
        {
            if (unit.Space.IsTransactSpace)
            {
                return new TransactCounterCount(operand).Translate(unit);
            }
            if (unit.Space.IsNestedTransactSubSpace())
            {
                // The error is returned as an operand value rather than thrown, so translation
                // carries on and the failure stays in the resulting tree.
                return new ComputationException("The TransactCounter.count function cannot be nested within block computation");
            }
            return new NestedTransactCounterCount(operand).Translate(unit);
        }

        /// <summary>
        /// Makes the same three-way choice as Translate, but calls TranslateDirect on the chosen
        /// node.
        /// </summary>
        public override Operand TranslateDirect (EvalContext unit)
        {
            if (unit.Space.IsTransactSpace)
            {
                return new TransactCounterCount(operand).TranslateDirect(unit);
            }
            if (unit.Space.IsNestedTransactSubSpace())
            {
                return new ComputationException("The TransactCounter.count function cannot be nested within block computation");
            }
            return new NestedTransactCounterCount(operand).TranslateDirect(unit);
        }

        public override string ToString ()
        {
            return "TransactCounter.count(" + operand + ")";
        }
    }

    /// <summary>
    /// Represents an application of the TransactCounter.rate function within the transact space.
    /// </summary>
    public class TransactCounterRate : ComputedExpression
    {
        private Operand counter;

        public TransactCounterRate (Operand counter)
        {
            this.counter = counter;
        }

        /// <summary>
        /// Inside a transact space the rate becomes the double constant 0. It is produced through
        /// Evaluate on a stream-side constant, not through Translate.
        /// </summary>
        public override Operand Translate (EvalContext unit)
        {
            Trace.Assert(unit.Space.IsTransactSpace, "unit.Space.IsTransactSpace");
            return new global::StreamAndUnlinkExpressions.DoubleConstant(0d).Evaluate(unit);
        }

        /// <summary>
        /// Keeps the rate node and translates only the counter operand directly.
        /// </summary>
        public override Operand TranslateDirect (EvalContext unit)
        {
            Trace.Assert(unit.Space.IsTransactSpace, "unit.Space.IsTransactSpace");
            return new TransactCounterRate(counter.TranslateDirect(unit));
        }

        /// <summary>
        /// Double when the operand is a TransactCounter, otherwise Unknown; RequireKind throws in
        /// that case instead.
        /// </summary>
        public override TypeRef ResultKind ()
        {
            if (ActionShape.IsTransactCounter(counter.ResultKind().GetShape()))
            {
                return new TypeRef(ActionShape.Double);
            }
            return TypeRef.Unknown;
        }

        public override TypeRef RequireKind ()
        {
            if (ActionShape.IsTransactCounter(counter.RequireKind().GetShape()))
            {
                return new TypeRef(ActionShape.Double);
            }
            throw new CompilationError(counter, "Expected the TransactCounter entity");
        }

        public override string ToScript (string id)
        {
            // Binds the counter to r and returns TransactCounterRateBlockExpression(r).
            return string.Format("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.TransactCounterRateBlockExpression (r));\n}})", counter.ToScript(id));
        }

        public override ValueExpression CreateCodeExpression ()
        {
            return new TransactCounterRateCodeBuilder(this);
        }

        public override ValueExpression CreateCodeExpression (CodeExpression[] args)
        {
            return new TransactCounterRateCodeBuilder(this, args);
        }

        public override string ToString ()
        {
            return "TransactCounter.rate(" + counter + ")";
        }

        /// <summary>
        /// Produces the code for getting the counter rate.
        /// </summary>
        protected class TransactCounterRateCodeBuilder : ArgumentExpression, ValueExpression
        {
            /// <summary>
            /// The counter operand's builder, cast to ExpressionHandle when the builder is
            /// constructed; a different builder type throws at that point.
            /// </summary>
            private ExpressionHandle handle;

            public TransactCounterRateCodeBuilder (TransactCounterRate owner)
            {
                handle = (ExpressionHandle)owner.counter.CreateCodeExpression();
            }

            public TransactCounterRateCodeBuilder (TransactCounterRate owner, CodeExpression[] args)
            {
                handle = (ExpressionHandle)owner.counter.CreateCodeExpression(args);
            }

            /// <summary>
            /// Here the CodeDom form from CounterRateCode is the base, and the value and setter
            /// forms derive from it through Moments.Extract and Moments.Store. This is the reverse
            /// of the count and total count builders.
            /// </summary>
            public virtual CodeExpression ToCodeDom ()
            {
                return CounterRateCode.Create(handle);
            }

            public virtual CodeExpression ToValueCode ()
            {
                return Moments.Extract(ToCodeDom());
            }

            public virtual CodeExpression ToSetterCode ()
            {
                return Moments.Store(ToCodeDom());
            }
        }
    }

    /// <summary>
    /// Represents an application of the TransactCounter.rate function outside the transact space.
    /// </summary>
    public class NestedTransactCounterRate : ExpressionTranslator
    {
        /// <summary>
        /// Separate static counter starting at 0, so the first name is "(transact-counter-rate-0)".
        /// </summary>
        private static long counter;

        private Operand operand;

        public NestedTransactCounterRate (Operand operand)
        {
            this.operand = operand;
        }

        /// <summary>
        /// Yields the double constant 0. The assertion allows a non-transact space, or a transact
        /// space that is also a nested transact sub-space.
        /// </summary>
        public override Operand Translate (EvalContext unit)
        {
            Trace.Assert(!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            return new global::StreamAndUnlinkExpressions.DoubleConstant(0d).Evaluate(unit);
        }

        /// <summary>
        /// Same structure as the nested count node: a derived space, a Dynamic "(value)" unit
        /// registered under the caller's unit, and a stream-side TransactCounterRate over the raw
        /// operand.
        /// </summary>
        public override Operand TranslateDirect (EvalContext unit)
        {
            Trace.Assert(!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            Space space = unit.Space;
            long id = counter++;
            EvalContext value = new DerivedSpace(space, "(transact-counter-rate-" + id + ")").GetUnits().Create("(value)");
            unit.GetSubUnits().Add(value);
            value.SetKind(ScalarKind.Dynamic);
            value.SetComputation(new global::StreamAndUnlinkExpressions.TransactCounterRate(operand));
            return new ExpressionWrapper(value);
        }

        public override string ToString ()
        {
            return "TransactCounter.rate(" + operand + ")";
        }
    }

    /// <summary>
    /// Chooses the way of translating the TransactCounter.rate function.
    /// </summary>
    public class TransactCounterRateDispatcher : ExpressionTranslator
    {
        private Operand operand;

        public TransactCounterRateDispatcher (Operand operand)
        {
            this.operand = operand;
        }

        /// <summary>
        /// Transact space first, then the nested sub-space error, then the nested rate node; the
        /// same order as the count dispatcher.
        /// </summary>
        public override Operand Translate (EvalContext unit)
        {
            if (unit.Space.IsTransactSpace)
            {
                return new TransactCounterRate(operand).Translate(unit);
            }
            if (unit.Space.IsNestedTransactSubSpace())
            {
                // Returned rather than thrown, like the count dispatcher's error.
                return new ComputationException("The TransactCounter.rate function cannot be nested within block computation");
            }
            return new NestedTransactCounterRate(operand).Translate(unit);
        }

        public override Operand TranslateDirect (EvalContext unit)
        {
            if (unit.Space.IsTransactSpace)
            {
                return new TransactCounterRate(operand).TranslateDirect(unit);
            }
            if (unit.Space.IsNestedTransactSubSpace())
            {
                return new ComputationException("The TransactCounter.rate function cannot be nested within block computation");
            }
            return new NestedTransactCounterRate(operand).TranslateDirect(unit);
        }

        public override string ToString ()
        {
            return "TransactCounter.rate(" + operand + ")";
        }
    }

    /// <summary>
    /// Represents an application of the TransactCounter.totalCount function within the transact space.
    /// </summary>
    public class TransactCounterTotalCount : ComputedExpression
    {
        private Operand counter;

        public TransactCounterTotalCount (Operand counter)
        {
            this.counter = counter;
        }

        /// <summary>
        /// Yields integer 0 inside a transact space; the counter operand is not used on this path.
        /// </summary>
        public override Operand Translate (EvalContext unit)
        {
            Trace.Assert(unit.Space.IsTransactSpace, "unit.Space.IsTransactSpace");
            return new IntConstantExpression(0).Translate(unit);
        }

        /// <summary>
        /// Keeps the total count node and translates its counter directly.
        /// </summary>
        public override Operand TranslateDirect (EvalContext unit)
        {
            Trace.Assert(unit.Space.IsTransactSpace, "unit.Space.IsTransactSpace");
            return new TransactCounterTotalCount(counter.TranslateDirect(unit));
        }

        /// <summary>
        /// Integer for a TransactCounter operand, Unknown for anything else.
        /// </summary>
        public override TypeRef ResultKind ()
        {
            if (ActionShape.IsTransactCounter(counter.ResultKind().GetShape()))
            {
                return new TypeRef(ActionShape.Integer);
            }
            return TypeRef.Unknown;
        }

        /// <summary>
        /// Strict form: a non-counter operand throws a CompilationError on the counter.
        /// </summary>
        public override TypeRef RequireKind ()
        {
            if (ActionShape.IsTransactCounter(counter.RequireKind().GetShape()))
            {
                return new TypeRef(ActionShape.Integer);
            }
            throw new CompilationError(counter, "Expected the TransactCounter entity");
        }

        public override string ToScript (string id)
        {
            // Binds the counter to r and returns TransactCounterTotalCountBlockExpression(r).
            return string.Format("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.TransactCounterTotalCountBlockExpression (r));\n}})", counter.ToScript(id));
        }

        public override ValueExpression CreateCodeExpression ()
        {
            return new TransactCounterTotalCountCodeBuilder(this);
        }

        public override ValueExpression CreateCodeExpression (CodeExpression[] args)
        {
            return new TransactCounterTotalCountCodeBuilder(this, args);
        }

        public override string ToString ()
        {
            return "TransactCounter.totalCount(" + counter + ")";
        }

        /// <summary>
        /// Produces the code for getting the total count.
        /// </summary>
        protected class TransactCounterTotalCountCodeBuilder : ArgumentExpression, ValueExpression
        {
            /// <summary>
            /// Built from the counter's builder and cast to ExpressionHandle in either constructor.
            /// </summary>
            private ExpressionHandle handle;

            public TransactCounterTotalCountCodeBuilder (TransactCounterTotalCount owner)
            {
                handle = (ExpressionHandle)owner.counter.CreateCodeExpression();
            }

            public TransactCounterTotalCountCodeBuilder (TransactCounterTotalCount owner, CodeExpression[] args)
            {
                handle = (ExpressionHandle)owner.counter.CreateCodeExpression(args);
            }

            /// <summary>
            /// Uses the same layering as the count builder: the value comes from
            /// CounterTotalCountCode, then gets wrapped by Lift or Store.
            /// </summary>
            public virtual CodeExpression ToCodeDom ()
            {
                return Moments.Lift(ToValueCode());
            }

            public virtual CodeExpression ToValueCode ()
            {
                return CounterTotalCountCode.Create(handle);
            }

            public virtual CodeExpression ToSetterCode ()
            {
                return Moments.Store(ToValueCode());
            }
        }
    }

    /// <summary>
    /// Represents an application of the TransactCounter.totalCount function outside the transact space.
    /// </summary>
    public class NestedTransactCounterTotalCount : ExpressionTranslator
    {
        /// <summary>
        /// Separate static counter starting at 0, so the first name is
        /// "(transact-counter-total-count-0)".
        /// </summary>
        private static long counter;

        private Operand operand;

        public NestedTransactCounterTotalCount (Operand operand)
        {
            this.operand = operand;
        }

        /// <summary>
        /// Yields integer 0 under the same space assertion as the other nested counter nodes.
        /// </summary>
        public override Operand Translate (EvalContext unit)
        {
            Trace.Assert(!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            return new IntConstantExpression(0).Translate(unit);
        }

        /// <summary>
        /// Builds a derived space "(transact-counter-total-count-N)" and a Dynamic "(value)" unit
        /// under the caller's unit, computed by the stream-side TransactCounterTotalCount over the
        /// raw operand.
        /// </summary>
        public override Operand TranslateDirect (EvalContext unit)
        {
            Trace.Assert(!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace(), "!unit.Space.IsTransactSpace || unit.Space.IsNestedTransactSubSpace()");
            Space space = unit.Space;
            long id = counter++;
            EvalContext value = new DerivedSpace(space, "(transact-counter-total-count-" + id + ")").GetUnits().Create("(value)");
            unit.GetSubUnits().Add(value);
            value.SetKind(ScalarKind.Dynamic);
            value.SetComputation(new global::StreamAndUnlinkExpressions.TransactCounterTotalCount(operand));
            return new ExpressionWrapper(value);
        }

        public override string ToString ()
        {
            return "TransactCounter.totalCount(" + operand + ")";
        }
    }

    /// <summary>
    /// Chooses the way of translating the TransactCounter.totalCount function.
    /// </summary>
    public class TransactCounterTotalCountDispatcher : ExpressionTranslator
    {
        private Operand operand;

        public TransactCounterTotalCountDispatcher (Operand operand)
        {
            this.operand = operand;
        }

        /// <summary>
        /// Same three-way choice as the other dispatchers: transact space, then nested sub-space
        /// error, then the nested node.
        /// </summary>
        public override Operand Translate (EvalContext unit)
        {
            if (unit.Space.IsTransactSpace)
            {
                return new TransactCounterTotalCount(operand).Translate(unit);
            }
            if (unit.Space.IsNestedTransactSubSpace())
            {
                return new ComputationException("The TransactCounter.totalCount function cannot be nested within block computation");
            }
            return new NestedTransactCounterTotalCount(operand).Translate(unit);
        }

        public override Operand TranslateDirect (EvalContext unit)
        {
            if (unit.Space.IsTransactSpace)
            {
                return new TransactCounterTotalCount(operand).TranslateDirect(unit);
            }
            if (unit.Space.IsNestedTransactSubSpace())
            {
                return new ComputationException("The TransactCounter.totalCount function cannot be nested within block computation");
            }
            return new NestedTransactCounterTotalCount(operand).TranslateDirect(unit);
        }

        public override string ToString ()
        {
            return "TransactCounter.totalCount(" + operand + ")";
        }
    }

    /// <summary>
    /// Represents an application of the Block.transfer function.
    /// </summary>
    public class BlockTransfer : ExpressionTranslator
    {
        /// <summary>
        /// Static and starting at 1, so the first transfer builds "(transfer-block-1)".
        /// </summary>
        private static long counter = 1L;

        private Operand operand;

        public BlockTransfer (Operand operand)
        {
            this.operand = operand;
        }

        /// <summary>
        /// Translate does not use the operand and resolves an empty block for the unit instead.
        /// </summary>
        public override Operand Translate (EvalContext unit)
        {
            return new EmptyBlock().Resolve(unit);
        }

        /// <summary>
        /// Builds three spaces: a derived block space, a delay sub-space whose name is the block's
        /// name plus ".(delay)", and a transact sub-space inside the delay space, named the delay's
        /// name plus ".(transact)". It creates the "(value)" and "(entity)" units in the block
        /// space and a "(block)" unit in the transact sub-space. Only the value unit is registered
        /// under the caller's unit and returned.
        /// </summary>
        public override Operand TranslateDirect (EvalContext unit)
        {
            Space space = unit.Space;
            long id = counter++;
            BlockVariable block = new DerivedSpace(space, "(transfer-block-" + id + ")");
            // The delay sub-space's parent is the caller's space, not the block space; it is tied
            // to the block only through its name.
            BlockVariable delay = new DelaySubSpace(unit.Space, block.GetName() + ".(delay)");
            TransactSubSpace transact = new TransactSubSpace((Space)delay, delay.GetName() + ".(transact)");
            EvalContext value = block.GetUnits().Create("(value)");
            EvalContext blockUnit = transact.GetUnits().Create("(block)");
            EvalContext entity = block.GetUnits().Create("(entity)");
            unit.GetSubUnits().Add(value);
            // The transfer computation links all three units. The entity computation wraps that
            // same transfer object, so the transfer has to exist before the entity computation is
            // set.
            global::StreamAndUnlinkExpressions.TransferBlock transfer = new global::StreamAndUnlinkExpressions.TransferBlock(value, blockUnit, entity);
            global::StreamAndUnlinkExpressions.TransferBlock.TransferBlockUnitEntity unitEntity = new global::StreamAndUnlinkExpressions.TransferBlock.TransferBlockUnitEntity(transfer);
            // The "(block)" unit inside the transact sub-space is computed by RequireBlockChain
            // over the operand.
            blockUnit.SetComputation(new RequireBlockChain(operand));
            entity.SetComputation(unitEntity);
            value.SetComputation(transfer);
            return new ExpressionWrapper(value);
        }

        public override string ToString ()
        {
            return "Block.transfer (" + operand + ")";
        }
    }

    /// <summary>
    /// Represents an application of the function to the argument.
    /// </summary>
    public class ExpressionApplication : ExpressionTranslator
    {
        private FunctionExpression function;

        private Operand argument;

        public ExpressionApplication (FunctionExpression function, Operand argument)
        {
            this.function = function;
            this.argument = argument;
        }

        /// <summary>
        /// UnitDescriptor.Resolve decides which unit represents applying the function to the
        /// argument. That unit is registered under the caller's unit and wrapped, with GetUnit
        /// called once for each purpose.
        /// </summary>
        public override Operand Translate (EvalContext unit)
        {
            UnitDescriptor descriptor = UnitDescriptor.Resolve(unit, function, argument);
            unit.GetSubUnits().Add(descriptor.GetUnit());
            return new ExpressionWrapper(descriptor.GetUnit());
        }

        /// <summary>
        /// Same as Translate, but resolution goes through ResolveInTransaction.
        /// </summary>
        public override Operand TranslateDirect (EvalContext unit)
        {
            UnitDescriptor descriptor = UnitDescriptor.ResolveInTransaction(unit, function, argument);
            unit.GetSubUnits().Add(descriptor.GetUnit());
            return new ExpressionWrapper(descriptor.GetUnit());
        }

        public override string ToString ()
        {
            // Prints the function and then the argument in parentheses, separated by a space, e.g.
            // f (x).
            return function + " (" + argument + ")";
        }
    }

    /// <summary>
    /// Represents an application of the Stream.triangular function.
    /// </summary>
    public class TriangularStream : ExpressionTranslator
    {
        /// <summary>
        /// Static and starting at 1, so the first stream space is "(triangular-stream-1)".
        /// </summary>
        private static long counter = 1L;

        /// <summary>
        /// The minimum.
        /// </summary>
        private Operand minimum;

        /// <summary>
        /// The most probable.
        /// </summary>
        private Operand mostProbable;

        /// <summary>
        /// The maximum.
        /// </summary>
        private Operand maximum;

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public TriangularStream (Operand minimum,
                                 Operand mostProbable,
                                 Operand maximum)
        {
            this.minimum = minimum;
            this.mostProbable = mostProbable;
            this.maximum = maximum;
        }

        /// <summary>
        /// This path does not use the three operands and resolves an empty stream instead.
        /// </summary>
        public override Operand Translate (EvalContext unit)
        {
            return new EmptyStream().Resolve(unit);
        }

        /// <summary>
        /// Creates a derived space "(triangular-stream-N)" with a Dynamic "(value)" unit registered
        /// under the caller's unit. The unit is computed by a TriangularStreamExpression over the
        /// three operands as given, without translating them.
        /// </summary>
        public override Operand TranslateDirect (EvalContext unit)
        {
            Space space = unit.Space;
            long id = counter++;
            EvalContext value = new DerivedSpace(space, "(triangular-stream-" + id + ")").GetUnits().Create("(value)");
            unit.GetSubUnits().Add(value);
            value.SetKind(ScalarKind.Dynamic);
            value.SetComputation(new global::StreamAndUnlinkExpressions.TriangularStreamExpression(minimum, mostProbable, maximum));
            return new ExpressionWrapper(value);
        }

        public override string ToString ()
        {
            return "Stream.triangular(" + minimum + ", " + mostProbable + ", " + maximum + ")";
        }
    }
}

namespace ConstantBlocks
{
    /// <summary>
    /// Represents the triangular random distribution within the transact space.
    /// </summary>
    public class TriangularDistribution : GeneratorBlock
    {
        /// <summary>
        /// The minimum.
        /// </summary>
        private Operand minimum;

        /// <summary>
        /// The most probable.
        /// </summary>
        private Operand mostProbable;

        /// <summary>
        /// The maximum.
        /// </summary>
        private Operand maximum;

        /// <summary>
        /// Stores the three bounds unchanged; they reach the stream node only when CreateStreamNode
        /// is called.
        /// </summary>
        public TriangularDistribution (Operand minimum,
                                       Operand mostProbable,
                                       Operand maximum)
        {
            this.minimum = minimum;
            this.mostProbable = mostProbable;
            this.maximum = maximum;
        }

        /// <summary>
        /// Override of the base class hook; each call creates a new TriangularBlock over the stored
        /// operands.
        /// </summary>
        protected override ExpressionNode CreateStreamNode ()
        {
            return new TriangularBlock(minimum, mostProbable, maximum);
        }

        public override string ToString ()
        {
            // Prints as triangular, the same text TriangularFunction gives without a parameter.
            return "triangular(" + minimum + ", " + mostProbable + ", " + maximum + ")";
        }
    }

    /// <summary>
    /// Represents the parameterized triangular random distribution.
    /// </summary>
    public class TriangularParamDistribution : ForwardingBlock
    {
        /// <summary>
        /// The minimum.
        /// </summary>
        private Operand minimum;

        /// <summary>
        /// The most probable.
        /// </summary>
        private Operand mostProbable;

        /// <summary>
        /// The maximum.
        /// </summary>
        private Operand maximum;

        /// <summary>
        /// Stores the bounds for CreateParamStreamNode.
        /// </summary>
        public TriangularParamDistribution (Operand minimum,
                                            Operand mostProbable,
                                            Operand maximum)
        {
            this.minimum = minimum;
            this.mostProbable = mostProbable;
            this.maximum = maximum;
        }

        /// <summary>
        /// Override of the base class hook; each call creates a new TriangularParamExpression over
        /// the stored operands.
        /// </summary>
        protected override ExpressionNode CreateParamStreamNode ()
        {
            return new TriangularParamExpression(minimum, mostProbable, maximum);
        }

        public override string ToString ()
        {
            return "triangularParam(" + minimum + ", " + mostProbable + ", " + maximum + ")";
        }
    }

    /// <summary>
    /// Represents an application of the triangular function.
    /// </summary>
    public class TriangularFunction : ParameterizedGenerator
    {
        /// <summary>
        /// The minimum.
        /// </summary>
        private Operand minimum;

        /// <summary>
        /// The most probable.
        /// </summary>
        private Operand mostProbable;

        /// <summary>
        /// The maximum.
        /// </summary>
        private Operand maximum;

        /// <summary>
        /// No parameter is passed to the base class, so Parameter keeps the base default, which
        /// this class treats as absent when it is null.
        /// </summary>
        public TriangularFunction (Operand minimum,
                                   Operand mostProbable,
                                   Operand maximum)
        {
            this.minimum = minimum;
            this.mostProbable = mostProbable;
            this.maximum = maximum;
        }

        /// <summary>
        /// The extra parameter goes to the base constructor and comes back through Parameter.
        /// </summary>
        public TriangularFunction (Operand minimum,
                                   Operand mostProbable,
                                   Operand maximum,
                                   Operand parameter) : base(parameter)
        {
            this.minimum = minimum;
            this.mostProbable = mostProbable;
            this.maximum = maximum;
        }

        /// <summary>
        /// In a transact space, the work goes to a TriangularDistribution translated with
        /// Translate. A nested transact sub-space gets a returned ComputationException. Any other
        /// space uses the base class resolution, which in turn relies on
        /// CreateNodeWithOptionalParam.
        /// </summary>
        public override Operand Resolve (EvalContext unit)
        {
            if (unit.Space.IsTransactSpace)
            {
                return new TriangularDistribution(minimum, mostProbable, maximum).Translate(unit);
            }
            if (unit.Space.IsNestedTransactSubSpace())
            {
                return new ComputationException("The triangular function can be used only on the top level of block computations");
            }
            return base.Resolve(unit);
        }

        /// <summary>
        /// Makes the same three-way choice as Resolve, but the distribution is translated with
        /// TranslateDirect and the fallback is base.ResolveInTransaction.
        /// </summary>
        public override Operand ResolveInTransaction (EvalContext unit)
        {
            if (unit.Space.IsTransactSpace)
            {
                return new TriangularDistribution(minimum, mostProbable, maximum).TranslateDirect(unit);
            }
            if (unit.Space.IsNestedTransactSubSpace())
            {
                return new ComputationException("The triangular function can be used only on the top level of block computations");
            }
            return base.ResolveInTransaction(unit);
        }

        /// <summary>
        /// A null Parameter selects the three-argument TriangularInitBlock; otherwise the parameter
        /// becomes a fourth argument.
        /// </summary>
        protected override ExpressionNode CreateNodeWithOptionalParam ()
        {
            if (Parameter == null)
            {
                return new TriangularInitBlock(minimum, mostProbable, maximum);
            }
            return new TriangularInitBlock(minimum, mostProbable, maximum, Parameter);
        }

        /// <summary>
        /// The parameter is appended only when present, e.g. triangular(a, b, c) without one and
        /// triangular(a, b, c, p) with one.
        /// </summary>
        public override string ToString ()
        {
            if (Parameter == null)
            {
                return "triangular(" + minimum + ", " + mostProbable + ", " + maximum + ")";
            }
            return "triangular(" + minimum + ", " + mostProbable + ", " + maximum + ", " + Parameter + ")";
        }
    }
}
