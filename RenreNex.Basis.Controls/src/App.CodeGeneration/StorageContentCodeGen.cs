/*
 * Generates a stored field that keeps a storage's content utilisation statistics. Every Emit entry
 * point builds a new ContentUtilisationStatsProvider, which supplies the field type, start value
 * and update expression, and passes it to the matching DelayStateCodeGen step. Unlike the average
 * generator, it has only one read form, which returns the stored value without conversion. The
 * update expression refers to an argument named point, which must be in scope wherever the update
 * is emitted.
 */
namespace App.CodeGeneration
{
    using System.CodeDom;
    using App.Generators;
    using CacheMetricExpressions;
    using CodeDomAdapters;
    using global::ModelGraph;

    /// <summary>
    /// Generates the kept content utilisation statistics of a storage.
    /// </summary>
    public class StorageContentCodeGen : DelayStateCodeGen
    {
        /// <summary>
        /// The kept statistics, read as they are.
        /// </summary>
        public static CodeExpression GetContentStatsExpression(SimulationCodeTypes context, DataUnit model)
        {
            // The stored field is read as it is, with no conversion to another type.
            return DelayStateCodeGen.GenerateDelayValue(context, model);
        }

        public static void EmitMember(CodeTypeMemberCollection members, SimulationCodeTypes context, CodeGenOptions options, DataUnit model, Expression storage)
        {
            // A new provider is built at each step, all from the same unit and storage, so they
            // describe the same field.
            DelayStateCodeGen.AddDelayField(members, context, options, model, new ContentUtilisationStatsProvider(model, storage));
        }

        public static void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions options, DataUnit model, Expression storage)
        {
            DelayStateCodeGen.AddDelayStatement(statements, context, options, model, new ContentUtilisationStatsProvider(model, storage));
        }

        public static void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions options, int index, DataUnit model, Expression storage)
        {
            DelayStateCodeGen.AddDelayStatementAt(statements, context, options, index, model, new ContentUtilisationStatsProvider(model, storage));
        }

        public static void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions options, DataUnit model, Expression storage)
        {
            // Initialization uses the delay base's unsupported path.
            DelayStateCodeGen.AddDelayUnsupported(statements, context, options, model, new ContentUtilisationStatsProvider(model, storage));
        }

        public static void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions options, DataUnit model, Expression storage)
        {
            DelayStateCodeGen.AddDelayUpdate(statements, context, options, model, new ContentUtilisationStatsProvider(model, storage));
        }

        /// <summary>
        /// Integer timing statistics that start empty and are read from the storage at the
        /// current point.
        /// </summary>
        public class ContentUtilisationStatsProvider : DelayStateCodeGen.DelayValueSource
        {
            /// <summary>
            /// Its layer decides whether the storage is read per element.
            /// </summary>
            private DataUnit model;
            /// <summary>
            /// Its code form is cast to ValueWrapper, so any other form throws InvalidCastException
            /// during the update.
            /// </summary>
            private Expression storage;

            public ContentUtilisationStatsProvider(DataUnit model, Expression storage)
            {
                this.model = model;
                this.storage = storage;
            }

            public override CodeTypeReference CreateTypeReference(SimulationCodeTypes context)
            {
                return context.IntTimingStatsType();
            }

            public override CodeExpression CreateInitialValue(SimulationCodeTypes context)
            {
                // The field starts as the module's EmptyInt32s value, so it is never null before
                // the first update.
                return new CodePropertyReferenceExpression(context.TimingStatsModuleExpression(), "EmptyInt32s");
            }

            public override CodeExpression CreateUpdateValue(SimulationCodeTypes context)
            {
                // With a layer, the storage is rendered with the layer's parameters so the
                // statistics belong to the same element as the field.
                var arrayIndexModel = this.model.GetContext().GetLayer();
                var reference = arrayIndexModel != null
                    ? ((ValueWrapper)(object)this.storage.CreateIndexedExpression(context, arrayIndexModel.Parameters())).GetReference(context)
                    : ((ValueWrapper)(object)this.storage.CreateExpression(context)).GetReference(context);
                // The generated call passes the storage's Value to ContentUtilisationStats, reads
                // Invoke from the result and invokes it with point to sample the statistics at the
                // current point.
                return new CodeMethodInvokeExpression(
                    new CodePropertyReferenceExpression(
                        new CodeMethodInvokeExpression(
                            context.StorageModuleExpression(),
                            "ContentUtilisationStats",
                            new CodePropertyReferenceExpression(reference, "Value")),
                        "Invoke"),
                    "Invoke",
                    new CodeArgumentReferenceExpression("point"));
            }
        }
    }
}
