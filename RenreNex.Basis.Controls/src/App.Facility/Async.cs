/*
 * Defines two expression-tree terms. LeakFlow wraps one inner expression and passes each operation
 * through it: Derivative and Gradient rebuild a LeakFlow around the inner result, Simplify and
 * Normalize turn the inner marker's options into a type mask, and code generation asks the inner
 * generator for a leak-flow variant. LeaveBlock's Gradient creates a freshly named scope and
 * registers that scope's "(value)" unit as an input of the caller's unit. It stores a generator
 * for the target and label in that unit and returns a reference to it.
 */
using System.CodeDom;

namespace App.Facility {
    public partial class LeakFlow : global::App.Expressions.SamplingTermBase {
        private global::ModelGraph.DataUnit context;
        private global::CodeDomAdapters.Expression inner;
        public LeakFlow(global::CodeDomAdapters.Expression inner, global::ModelGraph.DataUnit context) {
            this.inner = inner;
            this.context = context;
        }
        public override global::CodeDomAdapters.Expression Derivative(global::ModelGraph.DataUnit unit) {
            // Derivative uses the context's init unit both as the added input and as the new
            // term's context, while Gradient keeps the original context.
            unit.GetInputs().Append(context.GetInitUnit());
            return new LeakFlow(inner.Derivative(unit), context.GetInitUnit());
        }
        public override global::CodeDomAdapters.Expression Gradient(global::ModelGraph.DataUnit unit) {
            unit.GetInputs().Append(context);
            return new LeakFlow(inner.Gradient(unit), context);
        }
        /// <summary>
        /// Lenient check used by Simplify: if the inner options are not a Conveyer, the as-cast
        /// yields null and the default mask is returned instead of failing.
        /// </summary>
        private global::ModelGraph.TypeMask GetTypeMask(global::CodeDomAdapters.Conveyer value) {
            if (value == null) {
                return global::CodeDomAdapters.CounterDefaults.Default;
            }
            return global::ModelGraph.TypeMask.OptionalNested;
        }
        /// <summary>
        /// Strict counterpart used by Normalize: the same null case throws an InvalidTermException
        /// naming the inner expression.
        /// </summary>
        private global::ModelGraph.TypeMask GetTypeMaskStrict(global::CodeDomAdapters.Conveyer value) {
            if (value == null) {
                throw new global::CacheMetricExpressions.InvalidTermException(inner);
            }
            return global::ModelGraph.TypeMask.OptionalNested;
        }
        public override global::ModelGraph.Marker Simplify() {
            return new global::ModelGraph.Marker(GetTypeMask(inner.Simplify().Options() as global::CodeDomAdapters.Conveyer));
        }
        public override global::ModelGraph.Marker Normalize() {
            return new global::ModelGraph.Marker(GetTypeMaskStrict(inner.Normalize().Options() as global::CodeDomAdapters.Conveyer));
        }
        public override global::Core.ICodeGenerator CreateExpression(global::ModelGraph.SimulationCodeTypes types) {
            // The cast requires the inner generator to implement IFlowGenerator; otherwise it
            // throws InvalidCastException.
            return ((global::App.CodeGeneration.IFlowGenerator)inner.CreateExpression(types)).CreateLeakFlow(types);
        }
        public override global::Core.ICodeGenerator CreateIndexedExpression(global::ModelGraph.SimulationCodeTypes types, CodeExpression[] indexes) {
            return ((global::App.CodeGeneration.IFlowGenerator)inner.CreateIndexedExpression(types, indexes)).CreateLeakFlow(types);
        }
        public override string Describe(string map) {
            // Doubled braces are escapes in string.Format, so the output holds literal { and }.
            return string.Format("simulation.Bind({0}, function(c) {{ return simulation.Return(TranslationOptionModule.LeakFlow(c)); }})", inner.Describe(map));
        }
        public override string ToString() {
            return "leakflow (" + inner + ")";
        }
    }
    public partial class LeaveBlock : global::App.Expressions.ComputationFunction {
        /// <summary>
        /// Shared by every LeaveBlock. Each Gradient call reads the value and then increments it,
        /// so scopes are named (leave-block-1), (leave-block-2), and so on.
        /// </summary>
        private static long labelCounter;
        private global::CodeDomAdapters.Expression label;
        private global::CodeDomAdapters.Expression target;
        public LeaveBlock(global::CodeDomAdapters.Expression target, global::CodeDomAdapters.Expression label) {
            this.target = target;
            this.label = label;
        }
        public override global::CodeDomAdapters.Expression Derivative(global::ModelGraph.DataUnit unit) {
            // Target and label are ignored here; the result depends only on IdentityBlock.
            return new IdentityBlock().Derivative(unit);
        }
        public override global::CodeDomAdapters.Expression Gradient(global::ModelGraph.DataUnit unit) {
            var scope = new global::App.Expressions.TransactScope(unit.GetContext(), "(leave-block-" + labelCounter++ + ")");
            // The value unit must be registered as an input and given its generator before the
            // MapReference to it is returned.
            var valueUnit = scope.Value().Lookup("(value)");
            unit.GetInputs().Append(valueUnit);
            valueUnit.SetValue(new global::App.Blocks.LeaveBlockGenerator(target, label));
            return new global::Expressions.MapReference(valueUnit);
        }
        public override string ToString() {
            return "Block.leave(" + target + ", " + label + ")";
        }
        static LeaveBlock() {
            labelCounter = 1L;
        }
    }
}
