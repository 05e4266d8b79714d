/*
 * Generates a stored field that keeps a storage's average holding time. Every Emit entry point
 * builds a new AverageHoldingTimeProvider and passes it to the matching DelayStateCodeGen step, so
 * field type, start value and update expression are defined in one place. The field is read
 * through DelayStateCodeGen.GenerateDelayValue, then exposed as a double, an Int32 or a boolean.
 * The update expression refers to an argument named point, so it is only valid where that
 * parameter is in scope.
 */
namespace App.CodeGeneration
{
    using System.CodeDom;
    using App.Generators;
    using CacheMetricExpressions;
    using CodeDomAdapters;
    using global::ModelGraph;
    using global::Model;

    /// <summary>
    /// Generates the kept average holding time of a storage.
    /// </summary>
    public class StorageAverageCodeGen : DelayStateCodeGen
    {
        /// <summary>
        /// The kept average, a double.
        /// </summary>
        public static CodeExpression GetInitialExpression(SimulationCodeTypes context, DataUnit model)
        {
            // The other two read forms are built on this value, so all three read the same field.
            return DelayStateCodeGen.GenerateDelayValue(context, model);
        }

        public static CodeExpression GetContinuousExpression(SimulationCodeTypes context, DataUnit model)
        {
            // The stored double is converted through ConvertHelper.ToInt32 for the continuous
            // form.
            return ConvertHelper.ToInt32(GetInitialExpression(context, model));
        }

        public static CodeExpression GetBudgetExpression(SimulationCodeTypes context, DataUnit model)
        {
            // The stored double is converted through ConvertHelper.ToBoolean for the budget form.
            return ConvertHelper.ToBoolean(GetInitialExpression(context, model));
        }

        public static void EmitMember(CodeTypeMemberCollection members, SimulationCodeTypes context, CodeGenOptions options, DataUnit model, Expression storage)
        {
            // Each step gets a new provider, but all of them are built from the same unit and
            // storage, so they describe the same field.
            DelayStateCodeGen.AddDelayField(members, context, options, model, new AverageHoldingTimeProvider(model, storage));
        }

        public static void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions options, DataUnit model, Expression storage)
        {
            DelayStateCodeGen.AddDelayStatement(statements, context, options, model, new AverageHoldingTimeProvider(model, storage));
        }

        public static void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions options, int index, DataUnit model, Expression storage)
        {
            DelayStateCodeGen.AddDelayStatementAt(statements, context, options, index, model, new AverageHoldingTimeProvider(model, storage));
        }

        public static void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions options, DataUnit model, Expression storage)
        {
            // Initialization goes through the delay base's unsupported path, the same as in the
            // sibling storage generators.
            DelayStateCodeGen.AddDelayUnsupported(statements, context, options, model, new AverageHoldingTimeProvider(model, storage));
        }

        public static void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions options, DataUnit model, Expression storage)
        {
            DelayStateCodeGen.AddDelayUpdate(statements, context, options, model, new AverageHoldingTimeProvider(model, storage));
        }

        /// <summary>
        /// A double that starts at zero and is read from the storage at the current point.
        /// </summary>
        public class AverageHoldingTimeProvider : DelayStateCodeGen.DelayValueSource
        {
            /// <summary>
            /// The unit whose layer decides whether the storage is read per element.
            /// </summary>
            private DataUnit model;
            /// <summary>
            /// Must produce a code form that can be cast to ValueWrapper, or the cast in
            /// CreateUpdateValue throws.
            /// </summary>
            private Expression storage;

            public AverageHoldingTimeProvider(DataUnit model, Expression storage)
            {
                this.model = model;
                this.storage = storage;
            }

            public override CodeTypeReference CreateTypeReference(SimulationCodeTypes context)
            {
                return context.DoubleType();
            }

            public override CodeExpression CreateInitialValue(SimulationCodeTypes context)
            {
                return new CodePrimitiveExpression(0.0);
            }

            public override CodeExpression CreateUpdateValue(SimulationCodeTypes context)
            {
                // A non-null layer marks an arrayed unit, so the storage is rendered with the
                // layer's parameters as indices.
                var arrayIndexModel = this.model.GetContext().GetLayer();
                var reference = arrayIndexModel != null
                    ? ((ValueWrapper)(object)this.storage.CreateIndexedExpression(context, arrayIndexModel.Parameters())).GetReference(context)
                    : ((ValueWrapper)(object)this.storage.CreateExpression(context)).GetReference(context);
                // The generated code calls StorageModule.AverageHoldingTime on the storage's
                // Value, reads the Invoke property of the result and invokes that with point,
                // giving the average at the current point.
                return new CodeMethodInvokeExpression(
                    new CodePropertyReferenceExpression(
                        new CodeMethodInvokeExpression(
                            context.StorageModuleExpression(),
                            "AverageHoldingTime",
                            new CodePropertyReferenceExpression(reference, "Value")),
                        "Invoke"),
                    "Invoke",
                    new CodeArgumentReferenceExpression("point"));
            }
        }
    }
}
