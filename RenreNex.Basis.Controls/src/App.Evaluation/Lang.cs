/*
 * Lowers language terms either into named computation units attached to a scope or, for the
 * statistics terms, into type checks, script text and CodeDom code. The unit-building classes
 * follow one path: take the scope's context, make a uniquely named node, create a "(value)" unit
 * on it, append that unit to the scope's inputs, set its computation, and return a MapReference to
 * it. The statistics classes instead map Derivative and Gradient over their arguments and rely on
 * nested binding objects for code generation. Name counters are static per class, so every
 * instance of a class draws from one sequence.
 */
using System;
using System.CodeDom;
using System.Diagnostics;
using System.Threading;
using Simulation.Qualeto;
using App.Blocks;
using App.Expressions;
using App.Facility;
using App.Generators;
using App.Translation;
using CacheMetricExpressions;
using CodeDomAdapters;
using ComputeNodes;
using Core;
using ModelGraph;
using Expressions;
using Models;

namespace App.Evaluation {
    /// <summary>
    /// Composes two expressions. Derivative and Gradient produce the same compose computation, but
    /// Derivative lifts both arguments to references and wraps the result in a ReferenceComputation
    /// over the value's init unit.
    /// </summary>
    public class SequenceBlock : ComputationFunction {
        public SequenceBlock(Expression firstArgument, Expression secondArgument) {
            this.firstArgument = firstArgument;
            this.secondArgument = secondArgument;
        }
        public override Expression Derivative(DataUnit scope) {
            var context = scope.GetContext();
            // Interlocked.Increment returns the new counter, so subtracting one yields the value
            // before this call. The first call names the node "(compose-block-1)", the next
            // "(compose-block-2)", and so on, even across threads.
            var name = $"(compose-block-{Interlocked.Increment(ref idCounter) - 1})";
            var value = new TimerNode(context, name).Value().CreateUnit("(value)");
            // The unit must join the scope's inputs before its computation is set, and it stays
            // registered even if SetValue later throws.
            scope.GetInputs().Append(value);
            value.SetValue(new ReferenceComputation(value.GetInitUnit(), new ComposeComp(Expression.LiftReference(firstArgument), Expression.LiftReference(secondArgument))));
            return new MapReference(value);
        }
        public override Expression Gradient(DataUnit scope) {
            var context = scope.GetContext();
            // This shares idCounter with Derivative, so names stay distinct whichever method is
            // called first.
            var name = $"(compose-block-{Interlocked.Increment(ref idCounter) - 1})";
            var value = new TimerNode(context, name).Value().CreateUnit("(value)");
            scope.GetInputs().Append(value);
            value.SetValue(new ComposeComp(firstArgument, secondArgument));
            return new MapReference(value);
        }
        public override string ToString() => $"{firstArgument} >>> {secondArgument}";
        private readonly Expression firstArgument;
        private readonly Expression secondArgument;
        /// <summary>
        /// Starting at 1 together with the "- 1" above makes the first generated suffix 1.
        /// </summary>
        private static long idCounter = 1L;
    }
}
namespace App.Evaluation {
    /// <summary>
    /// Builds a reference cell initialised from valueExpr. Derivative and Gradient produce the same
    /// structure through CreateValue.
    /// </summary>
    public class RefNode : ComputationFunction {
        public RefNode(Expression valueExpr) {
            this.valueExpr = valueExpr;
        }
        public override Expression Derivative(DataUnit scope) => CreateValue(scope);
        public override Expression Gradient(DataUnit scope) => CreateValue(scope);
        /// <summary>
        /// Two units are made on one node. "(init-value)" evaluates the argument expression, and
        /// "(value)" holds a RefOption reading that unit, so the initial expression is kept in a
        /// sibling unit rather than inlined.
        /// </summary>
        private Expression CreateValue(DataUnit scope) {
            var context = scope.GetContext();
            var name = $"(create-reference-comp-{Interlocked.Increment(ref idCounter) - 1})";
            var node = new TimerNode(context, name);
            var value = node.Value().CreateUnit("(value)");
            var initValue = node.Value().CreateUnit("(init-value)");
            // Only the "(value)" unit is appended to the scope inputs. The "(init-value)" unit is
            // reached only through the RefOption that refers to it.
            scope.GetInputs().Append(value);
            initValue.SetValue(new IExpressionEmitter(valueExpr));
            value.SetValue(new ReferenceComputation(value.GetInitUnit(), new RefOption(initValue)));
            return new MapReference(value);
        }
        public override string ToString() => $"Ref.create({valueExpr})";
        // 字段
        private readonly Expression valueExpr;
        private static long idCounter = 1L;
    }
}
namespace App.Evaluation {
    /// <summary>
    /// Mirrors RefNode, but the argument becomes a "(capacity)" unit consumed by a StorageSpec
    /// rather than an initial value.
    /// </summary>
    public class StorageCreator : ComputationFunction {
        public StorageCreator(Expression valueExpr) {
            this.valueExpr = valueExpr;
        }
        public override Expression Derivative(DataUnit scope) => CreateValue(scope);
        public override Expression Gradient(DataUnit scope) => CreateValue(scope);
        private Expression CreateValue(DataUnit scope) {
            var context = scope.GetContext();
            var name = $"(create-storage-{Interlocked.Increment(ref idCounter) - 1})";
            var node = new TimerNode(context, name);
            var value = node.Value().CreateUnit("(value)");
            var capacity = node.Value().CreateUnit("(capacity)");
            scope.GetInputs().Append(value);
            capacity.SetValue(new IExpressionEmitter(valueExpr));
            value.SetValue(new ReferenceComputation(value.GetInitUnit(), new StorageSpec(capacity)));
            return new MapReference(value);
        }
        public override string ToString() => $"Storage.create({valueExpr})";
        // 字段
        private readonly Expression valueExpr;
        private static long idCounter = 1L;
    }
}
namespace App.Evaluation {
    /// <summary>
    /// Takes no arguments, so each call yields a fresh counter unit that differs from the others
    /// only in its numbered name.
    /// </summary>
    public class TransactCounterCreator : ComputationFunction {
        public TransactCounterCreator() {
        }
        public override Expression Derivative(DataUnit scope) => CreateValue(scope);
        public override Expression Gradient(DataUnit scope) => CreateValue(scope);
        private Expression CreateValue(DataUnit scope) {
            var context = scope.GetContext();
            var name = $"(create-transact-counter-{Interlocked.Increment(ref idCounter) - 1})";
            var value = new TimerNode(context, name).Value().CreateUnit("(value)");
            scope.GetInputs().Append(value);
            value.SetValue(new ReferenceComputation(value.GetInitUnit(), new TransactCounterSpec()));
            return new MapReference(value);
        }
        public override string ToString() => "TransactCounter.create()";

        private static long idCounter = 1L;
    }
}
namespace App.Evaluation {
    /// <summary>
    /// Builds an order-num delay term. Derivative hands off entirely to the entity expression,
    /// while Gradient builds the delay machinery.
    /// </summary>
    public class DelayNode : ComputationFunction {
        public DelayNode(Expression inputExpr, Expression delayExpr, Int32 num, Expression entityExpr) {
            // Trace.Assert reports a failed assertion for num of zero or less. The field is still
            // assigned afterwards, so the check does not stop construction.
            Trace.Assert(num > 0, "order > 0");
            this.inputExpr = inputExpr;
            this.delayExpr = delayExpr;
            this.num = num;
            this.entityExpr = entityExpr;
        }
        /// <summary>
        /// Derivative ignores the input, the delay and num, and uses only entityExpr.
        /// </summary>
        public override Expression Derivative(DataUnit scope) => entityExpr.Derivative(scope);
        public override Expression Gradient(DataUnit scope) {
            var context = scope.GetContext();
            var name = $"(delayN-{Interlocked.Increment(ref idCounter) - 1})";
            // Three nodes share one name stem. The "(diff)" ResultNode and the "(singular)"
            // ListNode are named from the timer node's SegmentName, which ties them to it; for
            // example, the suffixes "(diff)" and "(singular)" are appended to the segment name of
            // "(delayN-1)".
            ChangeNotice node = new TimerNode(context, name);
            var diffNode = new ResultNode(scope.GetContext(), $"{node.SegmentName()}.(diff)");
            ChangeNotice singularNode = new ListNode(scope.GetContext(), $"{node.SegmentName()}.(singular)");
            // The five units are spread across the three nodes. "(input)" sits on the diff node,
            // "(synch)" on the singular node, and "(delay)", "(entity)" and "(value)" on the timer
            // node.
            var input = diffNode.Value().CreateUnit("(input)");
            var delay = node.Value().CreateUnit("(delay)");
            var synch = singularNode.Value().CreateUnit("(synch)");
            var entity = node.Value().CreateUnit("(entity)");
            var value = node.Value().CreateUnit("(value)");
            // The returned init unit is discarded, so this line is executed only for what the call
            // itself does.
            value.GetInitUnit();
            scope.GetInputs().Append(value);
            // DelayOption must exist before the sync and entity units, because both are
            // constructed around it. It also receives every unit plus num and entityExpr.
            var delayOption = new DelayOption(value, input, delay, synch, entity, num, entityExpr);
            var syncUnit = new DelayOption.DelaySyncUnit(delayOption, inputExpr, delayExpr);
            var entityUnit = new DelayOption.DelayEntityUnit(delayOption);
            // Each unit's computation is set only after all of the units and the DelayOption
            // exist, so the cross-references above are already in place.
            input.SetValue(inputExpr);
            delay.SetValue(delayExpr);
            synch.SetValue(syncUnit);
            entity.SetValue(entityUnit);
            // The category is set on the value unit before its computation.
            value.SetCategory(Status.Value4);
            value.SetValue(delayOption);
            return new MapReference(value);
        }
        public override string ToString() => $"delayN ({inputExpr}, {delayExpr}, {num}, {entityExpr})";
        private readonly Expression inputExpr;
        private readonly Expression delayExpr;
        private readonly int num;
        private readonly Expression entityExpr;
        private static System.Int64 idCounter = 1L;
    }
}
namespace App.Evaluation {
    /// <summary>
    /// Builds a depart block on a TransactScope node rather than a TimerNode. Only Gradient uses
    /// the source and data expressions.
    /// </summary>
    public class DepartBlock : ComputationFunction {
        public DepartBlock(Expression sourceExpr, Expression dataExpr) {
            _departSource = sourceExpr;
            this.dataExpr = dataExpr;
        }
        /// <summary>
        /// Derivative ignores both arguments and delegates to a fresh IdentityBlock built against
        /// the same scope.
        /// </summary>
        public override Expression Derivative(DataUnit scope) => (new IdentityBlock()).Derivative(scope);
        public override Expression Gradient(DataUnit scope) => CreateValue(scope);
        private Expression CreateValue(DataUnit scope) {
            var context = scope.GetContext();
            // Computes the same pre-increment suffix as the interpolated names elsewhere, using
            // concatenation; the first call gives "(depart-block-1)".
            string str = "(depart-block-" + (Interlocked.Increment(ref idCounter) - 1) + ")";
            var value = new TransactScope(context, str).Value().CreateUnit("(value)");
            scope.GetInputs().Append(value);
            value.SetValue(new DepartBlockSpec(_departSource, dataExpr));
            return new MapReference(value);
        }
        public override string ToString() => $"Block.depart({_departSource}, {dataExpr})";
        private readonly Expression _departSource;
        private readonly Expression dataExpr;
        private static long idCounter = 1L;
    }
}
namespace App.Evaluation {
    /// <summary>
    /// Wraps an action expression as a unit. As in SequenceBlock, Derivative lifts the argument to
    /// a reference inside a ReferenceComputation, and Gradient uses it directly.
    /// </summary>
    public class DoAction : ComputationFunction {
        public DoAction(Expression x) => valueExpr = x;

        public override Expression Derivative(DataUnit scope) {
            var context = scope.GetContext();
            var name = $"(do-action-{Interlocked.Increment(ref idCounter) - 1})";
            var value = new TimerNode(context, name).Value().CreateUnit("(value)");
            scope.GetInputs().Append(value);
            // The global:: qualifier selects the App.Translation class of the same name instead of
            // this enclosing DoAction class.
            value.SetValue(new ReferenceComputation(value.GetInitUnit(), new global::App.Translation.DoAction(Expression.LiftReference(valueExpr))));
            return new MapReference(value);
        }
        public override Expression Gradient(DataUnit scope) {
            var context = scope.GetContext();
            var name = $"(do-action-{Interlocked.Increment(ref idCounter) - 1})";
            var value = new TimerNode(context, name).Value().CreateUnit("(value)");
            scope.GetInputs().Append(value);
            value.SetValue(new global::App.Translation.DoAction(valueExpr));
            return new MapReference(value);
        }
        public override string ToString() => $"do! {valueExpr}";

        private readonly Expression valueExpr;
        private static long idCounter = 1L;
    }
}
namespace App.Evaluation {
    /// <summary>
    /// Term adding a scalar to floating sampling statistics. It checks types, emits script text and
    /// builds a CodeDom generator from its two operand expressions.
    /// </summary>
    public class SamplingStatsAdd : SamplingTermBase {
        public SamplingStatsAdd(Expression firstExpr, Expression secondExpr) {
            this.firstExpr = firstExpr;
            this.secondExpr = secondExpr;
        }

        /// <summary>
        /// Derivative and Gradient rebuild the term from the transformed operands, so the shape of
        /// the addition is preserved under both.
        /// </summary>
        public override Expression Derivative(DataUnit scope)
            => new SamplingStatsAdd(firstExpr.Derivative(scope), secondExpr.Derivative(scope));
        public override Expression Gradient(DataUnit scope)
            => new SamplingStatsAdd(firstExpr.Gradient(scope), secondExpr.Gradient(scope));

        /// <summary>
        /// Non-throwing check used by Simplify. A wrong operand type yields the
        /// CounterDefaults.Error mask instead of an exception, and the first operand is checked
        /// before the second.
        /// </summary>
        private TypeMask InferType(TypeMask firstType, TypeMask secondType) {
            if (!TypeMask.IsGlobal(firstType))
                return CounterDefaults.Error;
            if (!TypeMask.IsOptional(secondType))
                return CounterDefaults.Error;
            return TypeMask.Global;
        }
        /// <summary>
        /// Throwing counterpart used by Normalize. The exception carries the offending operand
        /// expression, and a bad first operand is reported even when the second is also wrong.
        /// </summary>
        private TypeMask RequireType(TypeMask firstType, TypeMask secondType) {
            if (!TypeMask.IsGlobal(firstType))
                throw new InvalidTermException(firstExpr, "The first argument must be a floating-based sampling statistics");
            if (!TypeMask.IsOptional(secondType))
                throw new InvalidTermException(secondExpr, "The second argument must be a scalar");
            return TypeMask.Global;
        }

        public override Marker Simplify()
            => new Marker(InferType(firstExpr.Simplify().Options(), secondExpr.Simplify().Options()));
        public override Marker Normalize()
            => new Marker(RequireType(firstExpr.Normalize().Options(), secondExpr.Normalize().Options()));

        /// <summary>
        /// The doubled braces escape literal braces for String.Format. With operands described as
        /// "x" and "y" the output is "simulation.Bind(x, function(a) { return simulation.Bind(y,
        /// function(b) { return simulation.Return(...(a, b)); })})", binding a and b in that order.
        /// </summary>
        public override string Describe(string vn) {
            return String.Format(
                "simulation.Bind({0}, function(a) {{ return simulation.Bind({1}, function(b) {{ return {2}; }})}})",
                firstExpr.Describe(vn), secondExpr.Describe(vn),
                CreateReturn());
        }
        /// <summary>
        /// The names a and b here must match the lambda parameters written by Describe.
        /// </summary>
        private String CreateReturn() => "simulation.Return(TranslationOptionModule.DoubleSamplingStatsAdd(a, b))";

        public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
            => new SamplingStatsAddBinding(this, types);
        /// <summary>
        /// The indexed form passes args to both operands, so they are generated in the same indexed
        /// context.
        /// </summary>
        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args)
            => new SamplingStatsAddBinding(this, types, args);

        public override String ToString() => $"FloatSamplingStats.add({firstExpr}, {secondExpr})";

        private readonly Expression firstExpr;
        private readonly Expression secondExpr;

        /// <summary>
        /// Holds the operands' generators, cast to the interfaces the add builder needs. A
        /// generator that lacks the interface throws InvalidCastException during construction.
        /// </summary>
        protected class SamplingStatsAddBinding : IMultiplyOperator, ICodeGenerator {
            public SamplingStatsAddBinding(SamplingStatsAdd owner, SimulationCodeTypes types) {
                first = (IMultiplyOperator)owner.firstExpr.CreateExpression(types);
                second = (IRoundOperator)owner.secondExpr.CreateExpression(types);
            }
            public SamplingStatsAddBinding(SamplingStatsAdd owner, SimulationCodeTypes types, CodeExpression[] args) {
                first = (IMultiplyOperator)owner.firstExpr.CreateIndexedExpression(types, args);
                second = (IRoundOperator)owner.secondExpr.CreateIndexedExpression(types, args);
            }
            /// <summary>
            /// Rendering is deferred to AddCodeGen, which receives the first operand as
            /// IMultiplyOperator and the second as IRoundOperator.
            /// </summary>
            public virtual CodeExpression Render4(SimulationCodeTypes types)
                => AddCodeGen.BuildAddExpression(types, first, second);

            private readonly IMultiplyOperator first;
            private readonly IRoundOperator second;
        }
    }
}
namespace App.Evaluation {
    /// <summary>
    /// Timing-statistics counterpart of SamplingStatsAdd. It also carries an optional third
    /// expression that is filled in by Derivative and Gradient.
    /// </summary>
    public class TimingStatsAdd : SamplingTermBase {
        protected TimingStatsAdd(Expression firstExpr, Expression secondExpr, Expression thirdExpr) {
            this.firstExpr = firstExpr;
            this.secondExpr = secondExpr;
            this.thirdExpr = thirdExpr;
        }
        /// <summary>
        /// The public two-argument form leaves thirdExpr null. Only the protected constructor, used
        /// by Derivative and Gradient, supplies one.
        /// </summary>
        public TimingStatsAdd(Expression firstExpr, Expression secondExpr) {
            this.firstExpr = firstExpr;
            this.secondExpr = secondExpr;
            this.thirdExpr = null;
        }

        /// <summary>
        /// Derivative sets the third expression to the gradient of Expression.Spot, while Gradient
        /// sets it to the gradient of Expression.Zero.
        /// </summary>
        public override Expression Derivative(DataUnit scope)
            => new TimingStatsAdd(firstExpr.Derivative(scope), secondExpr.Derivative(scope), Expression.Spot.Gradient(scope));
        public override Expression Gradient(DataUnit scope)
            => new TimingStatsAdd(firstExpr.Gradient(scope), secondExpr.Gradient(scope), Expression.Zero.Gradient(scope));

        /// <summary>
        /// Same structure as the sampling version, but it tests IsStatic and returns StaticMask.
        /// The third expression is not consulted by either type check.
        /// </summary>
        private TypeMask InferType(TypeMask firstType, TypeMask secondType) {
            if (!TypeMask.IsStatic(firstType))
                return CounterDefaults.Error;
            if (!TypeMask.IsOptional(secondType))
                return CounterDefaults.Error;
            return TypeMask.StaticMask;
        }
        private TypeMask RequireType(TypeMask firstType, TypeMask secondType) {
            if (!TypeMask.IsStatic(firstType))
                throw new InvalidTermException(firstExpr, "The first argument must be a floating-based timing statistics");
            if (!TypeMask.IsOptional(secondType))
                throw new InvalidTermException(secondExpr, "The second argument must be a scalar");
            return TypeMask.StaticMask;
        }

        public override Marker Simplify()
            => new Marker(InferType(firstExpr.Simplify().Options(), secondExpr.Simplify().Options()));
        public override Marker Normalize()
            => new Marker(RequireType(firstExpr.Normalize().Options(), secondExpr.Normalize().Options()));

        /// <summary>
        /// Like ToString, the script text uses only the first two operands.
        /// </summary>
        public override string Describe(string vn) {
            return String.Format(
                "simulation.Bind({0}, function(a) {{ return simulation.Bind({1}, function(b) {{ return {2}; }})}})",
                firstExpr.Describe(vn), secondExpr.Describe(vn),
                CreateReturn());
        }
        private String CreateReturn() => "simulation.Return(TranslationOptionModule.DoubleTimingStatsAdd(a, b))";

        public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
            => new TimingStatsAddBinding(this, types);
        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args)
            => new TimingStatsAddBinding(this, types, args);

        public override String ToString() => $"FloatTimingStats.add({firstExpr}, {secondExpr})";

        private readonly Expression firstExpr;
        private readonly Expression secondExpr;
        private readonly Expression thirdExpr;

        /// <summary>
        /// thirdExpr is dereferenced in both constructors, so the owner must carry a non-null third
        /// expression, as the instances returned by Derivative and Gradient do.
        /// </summary>
        protected class TimingStatsAddBinding : IAbsOperator, ICodeGenerator {
            public TimingStatsAddBinding(TimingStatsAdd owner, SimulationCodeTypes types) {
                first = (IAbsOperator)owner.firstExpr.CreateExpression(types);
                second = (IRoundOperator)owner.secondExpr.CreateExpression(types);
                third = (IRoundOperator)owner.thirdExpr.CreateExpression(types);
            }
            public TimingStatsAddBinding(TimingStatsAdd owner, SimulationCodeTypes types, CodeExpression[] args) {
                first = (IAbsOperator)owner.firstExpr.CreateIndexedExpression(types, args);
                second = (IRoundOperator)owner.secondExpr.CreateIndexedExpression(types, args);
                third = (IRoundOperator)owner.thirdExpr.CreateIndexedExpression(types, args);
            }
            /// <summary>
            /// Builds a three-operand add from the first, second and third generators.
            /// </summary>
            public virtual CodeExpression Render(SimulationCodeTypes types)
                => AddTripleCodeGen.BuildAddTripleExpression(types, first, second, third);

            private readonly IAbsOperator first;
            private readonly IRoundOperator second;
            private readonly IRoundOperator third;
        }
    }
}
namespace App.Evaluation {
    /// <summary>
    /// Constant empty sampling statistics. It has no operands, so Derivative and Gradient return
    /// the same instance and both type checks report GlobalNested.
    /// </summary>
    public class EmptyComputation : SamplingTermBase {
        public EmptyComputation() {
        }

        public override Expression Derivative(DataUnit scope) => this;
        public override Expression Gradient(DataUnit scope) => this;

        public override string Describe(string vn)
            => "simulation.Return(TranslationOptionModule.FromDoubleSamplingStats(SamplingStatsModule.EmptyDoubles))";

        public override Marker Simplify() => new Marker(TypeMask.GlobalNested);
        public override Marker Normalize() => new Marker(TypeMask.GlobalNested);

        public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
            => new EmptySamplingStatsBinding(this, types);
        /// <summary>
        /// Any index arguments are dropped, because the empty value does not depend on them.
        /// </summary>
        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args)
            => new EmptySamplingStatsBinding(this, types);

        public override string ToString() => "FloatSamplingStats.empty";

        protected class EmptySamplingStatsBinding : IMultiplyOperator, ICodeGenerator {
            public EmptySamplingStatsBinding(EmptyComputation owner, SimulationCodeTypes types) {
            }
            /// <summary>
            /// Emits a static property reference, SamplingStatsModule.EmptyDoubles, rather than a
            /// call, so the generated code reads the shared empty value.
            /// </summary>
            public virtual CodeExpression Render4(SimulationCodeTypes types)
                => new CodePropertyReferenceExpression(new CodeTypeReferenceExpression(typeof(SamplingStatsModule)), "EmptyDoubles");
        }
    }
}
namespace App.Evaluation {
    /// <summary>
    /// Timing counterpart of EmptyComputation. It reports StaticNested and renders
    /// TimingStatsModule.EmptyDoubles.
    /// </summary>
    public class EmptyTimingStats : SamplingTermBase {
        public EmptyTimingStats() {
        }

        public override Expression Derivative(DataUnit scope) => this;
        public override Expression Gradient(DataUnit scope) => this;

        public override string Describe(string vn)
            => "simulation.Return(TranslationOptionModule.FromDoubleTimingStats(TimingStatsModule.EmptyDoubles))";

        public override Marker Simplify() => new Marker(TypeMask.StaticNested);
        public override Marker Normalize() => new Marker(TypeMask.StaticNested);

        public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
            => new EmptyTimingStatsBinding(this);
        /// <summary>
        /// As in EmptyComputation, args are ignored, and here the types argument is not passed to
        /// the binding either.
        /// </summary>
        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args)
            => new EmptyTimingStatsBinding(this);

        public override string ToString() => "FloatTimingStats.empty";

        protected class EmptyTimingStatsBinding : IAbsOperator, ICodeGenerator {
            public EmptyTimingStatsBinding(EmptyTimingStats owner) {
            }
            /// <summary>
            /// The TimingStatsModule type reference is built through typeof, so the generated code
            /// names the type this assembly was compiled against.
            /// </summary>
            public virtual CodeExpression Render(SimulationCodeTypes types)
                => new CodePropertyReferenceExpression(new CodeTypeReferenceExpression(typeof(TimingStatsModule)), "EmptyDoubles");
        }
    }
}
