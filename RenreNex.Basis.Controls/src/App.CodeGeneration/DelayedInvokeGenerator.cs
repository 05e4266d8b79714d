/*
 * Emits CodeDOM for a delayed value whose update calls a wait-time function at the current point.
 * Each public entry point wraps the unit and its expression in a new DelayedInvokeBinding and
 * passes it to a DelayStateCodeGen helper. The binding supplies the stored type, the starting
 * value and the update expression. Nothing is shared between calls.
 */
using System.CodeDom;
using App.Generators;
using CacheMetricExpressions;
using CodeDomAdapters;
using ModelGraph;

namespace App.CodeGeneration {
    public class DelayedInvokeGenerator : DelayStateCodeGen {
        public static CodeExpression GenerateDelayValue(SimulationCodeTypes types, DataUnit unit) {
            return DelayStateCodeGen.GenerateDelayValue(types, unit);
        }

        public static void AddDelayMembers(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, Expression expression) {
            DelayStateCodeGen.AddDelayField(members, types, options, unit, new DelayedInvokeBinding(unit, expression));
        }

        public static void AddDelayStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, Expression expression) {
            DelayStateCodeGen.AddDelayStatement(statements, types, options, unit, new DelayedInvokeBinding(unit, expression));
        }

        public static void AddDelayStatementsAt(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int phase, DataUnit unit, Expression expression) {
            DelayStateCodeGen.AddDelayStatementAt(statements, types, options, phase, unit, new DelayedInvokeBinding(unit, expression));
        }

        /// <summary>
        /// Loop contexts go to the base AddDelayUnsupported helper, not to a field or update
        /// helper, though a binding is still built and passed along.
        /// </summary>
        public static void AddDelayLoopStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, Expression expression) {
            DelayStateCodeGen.AddDelayUnsupported(statements, types, options, unit, new DelayedInvokeBinding(unit, expression));
        }

        public static void AddDelayPointStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, DataUnit unit, Expression expression) {
            DelayStateCodeGen.AddDelayUpdate(statements, types, options, unit, new DelayedInvokeBinding(unit, expression));
        }

        public class DelayedInvokeBinding : DelayValueSource {
            private DataUnit unit;
            private Expression expression;

            public DelayedInvokeBinding(DataUnit unit, Expression expression) {
                this.unit = unit;
                this.expression = expression;
            }

            public override CodeTypeReference CreateTypeReference(SimulationCodeTypes types) {
                return types.DoubleSamplingStatsType();
            }

            public override CodeExpression CreateInitialValue(SimulationCodeTypes types) {
                return new CodePropertyReferenceExpression(types.SamplingStatsModuleExpression(), "EmptyDoubles");
            }

            public override CodeExpression CreateUpdateValue(SimulationCodeTypes types) {
                // A non-null layer means the unit is indexed, so the expression is built with the
                // layer's parameters as indexes; without a layer the plain expression is used and
                // indexes stays null.
                IExpressionNode index = unit.GetContext().GetLayer();
                var indexes = index != null ? index.Parameters() : null;
                var module = types.FacilityModuleExpression();
                // Either branch's result is cast to IDivideOperator before Render, so an
                // expression that yields anything else throws InvalidCastException during
                // generation; the Value property of the rendered result is what gets passed on.
                var value = new CodePropertyReferenceExpression
                    ((index != null) ? ((IDivideOperator)expression.CreateIndexedExpression(types, indexes)).Render(types) : ((IDivideOperator)expression.CreateExpression(types)).Render(types), "Value");
                // Refers to a parameter named point, so the emitted code compiles only inside a
                // method or lambda that declares one.
                var point = new CodeArgumentReferenceExpression
                    ("point");
                // Produces module.WaitTime(value).Invoke.Invoke(point): the Invoke member of
                // WaitTime's result is itself invoked with the point.
                return new CodeMethodInvokeExpression
                    (new CodePropertyReferenceExpression
                     (new CodeMethodInvokeExpression
                      (module, "WaitTime", value), "Invoke"), "Invoke", point);
            }
        }
    }
}
