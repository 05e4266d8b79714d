/*
 * Applies a function expression to a list of argument expressions. Derivative and Gradient
 * transform the function and every argument and build a new BoundFunction. Simplify and Normalize
 * check that the function's options are bounded, then intersect the argument options into one type
 * mask, which must stay optional. The lenient path falls back to the default mask, and the strict
 * path throws a message from resources. For code generation, the nested BoundFunctionCall builds
 * one generator per argument and passes them to the function generator's RenderArgs. Its variants
 * convert that result to Int32 or Boolean.
 */
using System.CodeDom;
using System.Linq;
using System.Text;

namespace App.Functions {
    public partial class BoundFunction : global::App.Streams.ActionBase {
        private global::CodeDomAdapters.Expression[] arguments;
        private global::CodeDomAdapters.Expression function;
        /// <summary>
        /// With no extra arguments, params yields an empty array, so the term has zero arguments.
        /// </summary>
        public BoundFunction(global::CodeDomAdapters.Expression function, params global::CodeDomAdapters.Expression[] args) {
            this.function = function;
            arguments = args;
        }

        public override global::CodeDomAdapters.Expression Derivative(global::ModelGraph.DataUnit unit) {
            // The output array keeps argument order, so result i is the transform of argument i.
            var results = new global::CodeDomAdapters.Expression[arguments.Length];
            for (var i = 0; i < arguments.Length; i++) {
                results[i] = arguments[i].Derivative(unit);
            }
            return new BoundFunction(function.Derivative(unit), results);
        }

        public override global::CodeDomAdapters.Expression Gradient(global::ModelGraph.DataUnit unit) {
            var results = new global::CodeDomAdapters.Expression[arguments.Length];
            for (var i = 0; i < arguments.Length; i++) {
                results[i] = arguments[i].Gradient(unit);
            }
            return new BoundFunction(function.Gradient(unit), results);
        }

        /// <summary>
        /// Running intersection: with arguments whose options are A and B, mask = OptionalNested ∩
        /// A ∩ B. With zero arguments, OptionalNested is returned as long as the function is
        /// bounded.
        /// </summary>
        private global::ModelGraph.TypeMask GetTypeMask() {
            var marker = function.Simplify();
            if (!global::ModelGraph.TypeMask.IsBounded(marker.Options())) {
                return global::CodeDomAdapters.CounterDefaults.Default;
            }
            var mask = global::ModelGraph.TypeMask.OptionalNested;
            for (var i = 0; i < arguments.Length; i++) {
                var previous = mask;
                marker = arguments[i].Simplify();
                // The assignment happens inside the condition, so mask already holds the new
                // intersection when it is tested. The loop stops at the first argument that leaves
                // it non-optional.
                if (!global::ModelGraph.TypeMask.IsOptional(mask = previous.Intersect(marker.Options()))) {
                    return global::CodeDomAdapters.CounterDefaults.Default;
                }
            }
            return mask;
        }

        private global::ModelGraph.TypeMask GetTypeMaskStrict() {
            var marker = function.Normalize();
            if (!global::ModelGraph.TypeMask.IsBounded(marker.Options())) {
                throw new global::CacheMetricExpressions.InvalidTermException(this, global::Core.ResourceStrings.Get("Function_First_Argument"));
            }
            var mask = global::ModelGraph.TypeMask.OptionalNested;
            for (var i = 0; i < arguments.Length; i++) {
                var previous = mask;
                marker = arguments[i].Normalize();
                if (!global::ModelGraph.TypeMask.IsOptional(mask = previous.Intersect(marker.Options()))) {
                    // The message names the argument that made the intersection non-optional,
                    // using its ToString text.
                    throw new global::CacheMetricExpressions.InvalidTermException(this, global::Core.ResourceStrings.Get("Scalar_Argument", arguments[i].ToString()));
                }
            }
            return mask;
        }

        public override global::ModelGraph.Marker Simplify() {
            return new global::ModelGraph.Marker(this.GetTypeMask());
        }

        public override global::ModelGraph.Marker Normalize() {
            return new global::ModelGraph.Marker(this.GetTypeMaskStrict());
        }

        public override string Describe(string context) {
            // Argument descriptions are formatted in order into one list, which the template binds
            // as xs after binding the function as f.
            var list = global::ModelGraph.ResultFormatter.FormatList(arguments.Select(argument => argument.Describe(context)).ToArray());
            return string.Format("simulation.Bind({0}, function(f) {{\n  return simulation.Bind(SimulationModule.OfArray({1}), function(xs) {{\n    return simulation.Return(TranslationOptionModule.Apply(f, xs));\n  }});\n}})",
                function.Describe(context), list);
        }

        public override global::Core.ICodeGenerator CreateExpression(global::ModelGraph.SimulationCodeTypes types) {
            return new BoundFunctionCall(this, types);
        }

        public override global::Core.ICodeGenerator CreateIndexedExpression(global::ModelGraph.SimulationCodeTypes types, CodeExpression[] indexes) {
            return new BoundFunctionCall(this, types, indexes);
        }

        public override string ToString() {
            var builder = new StringBuilder();
            // Produces text such as "f (a, b)", or "f ()" when there are no arguments.
            builder.Append(function.ToString()).Append(" (");
            for (var i = 0; i < arguments.Length; i++) {
                if (i > 0) {
                    builder.Append(", ");
                }
                builder.Append(arguments[i].ToString());
            }
            builder.Append(')');
            return builder.ToString();
        }

        protected partial class BoundFunctionCall : global::CacheMetricExpressions.IRoundOperator, global::Core.ICodeGenerator {
            /// <summary>
            /// Null means the non-indexed form, which selects CreateExpression over
            /// CreateIndexedExpression for the function and every argument.
            /// </summary>
            private System.CodeDom.CodeExpression[] indexes;
            private global::App.Functions.BoundFunction owner;
            public BoundFunctionCall(BoundFunction owner, global::ModelGraph.SimulationCodeTypes types) : this(owner, types, null) {
            }

            public BoundFunctionCall(BoundFunction owner, global::ModelGraph.SimulationCodeTypes types, CodeExpression[] indexes) {
                this.owner = owner;
                this.indexes = indexes;
            }

            /// <summary>
            /// A nested class can read the owner's private arguments and function fields directly.
            /// </summary>
            private global::Core.ICodeGenerator GetArgumentGenerator(global::ModelGraph.SimulationCodeTypes types, int index) {
                if (indexes == null) {
                    return owner.arguments[index].CreateExpression(types);
                } else {
                    return owner.arguments[index].CreateIndexedExpression(types, indexes);
                }
            }

            private global::Core.ICodeGenerator GetFunctionGenerator(global::ModelGraph.SimulationCodeTypes types) {
                if (indexes == null) {
                    return owner.function.CreateExpression(types);
                } else {
                    return owner.function.CreateIndexedExpression(types, indexes);
                }
            }

            /// <summary>
            /// Each call creates fresh generators. Every argument generator must implement
            /// IRoundOperator and the function generator must implement IIndexOperator; otherwise a
            /// cast throws InvalidCastException.
            /// </summary>
            public virtual CodeExpression Render5(global::ModelGraph.SimulationCodeTypes types) {
                var operands = new global::CacheMetricExpressions.IRoundOperator[owner.arguments.Length];
                for (var i = 0; i < owner.arguments.Length; i++) {
                    operands[i] = (global::CacheMetricExpressions.IRoundOperator)GetArgumentGenerator(types, i);
                }
                return ((global::CacheMetricExpressions.IIndexOperator)GetFunctionGenerator(types)).RenderArgs(types, operands);
            }

            public virtual CodeExpression RenderNegated(global::ModelGraph.SimulationCodeTypes types) {
                // Int32 form of the same rendered call.
                return global::Model.ConvertHelper.ToInt32(Render5(types));
            }

            public virtual CodeExpression RenderAlt(global::ModelGraph.SimulationCodeTypes types) {
                // Boolean form of the same rendered call.
                return global::Model.ConvertHelper.ToBoolean(Render5(types));
            }
        }
    }
}
