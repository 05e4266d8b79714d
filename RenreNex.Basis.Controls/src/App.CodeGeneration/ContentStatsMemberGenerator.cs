namespace App.CodeGeneration
{
    using System.CodeDom;
    using App.Generators;
    using CacheMetricExpressions;
    using CodeDomAdapters;
    using global::ModelGraph;

    /// <summary>
    /// Generates the members that keep the content statistics of a storage.
    /// </summary>
    public class ContentStatsMemberGenerator : DelayStateCodeGen
    {
        /// <summary>
        /// Creates an expression for the kept value.
        /// </summary>
        /// <param name="context">The generation context.</param>
        /// <param name="model">The model that was used to map the object.</param>
        /// <returns>The code expression.</returns>
        public static CodeExpression GenerateDelayValue(SimulationCodeTypes context, DataUnit model)
        {
            // Content statistics need no conversion, so the kept value is returned exactly as the
            // base class produces it.
            return DelayStateCodeGen.GenerateDelayValue(context, model);
        }

        /// <summary>
        /// Prepares for generating code by creating the required fields in the class.
        /// </summary>
        /// <param name="members">The class members to which new class members will be added.</param>
        /// <param name="context">The generation context.</param>
        /// <param name="options">The code generation options.</param>
        /// <param name="model">The model that was used to map the object.</param>
        /// <param name="anyTypeCollection">The expression of the storage.</param>
        /// <param name="otherTypeCollection">The expression used for the initial statistics.</param>
        public static void AddContentStatsMembers(CodeTypeMemberCollection members, SimulationCodeTypes context, CodeGenOptions options, DataUnit model, Expression anyTypeCollection, Expression otherTypeCollection)
        {
            // The second expression is needed only for the initial statistics; updates read the
            // statistics straight from the storage.
            DelayStateCodeGen.AddDelayField(members, context, options, model, new ContentStatsMemberProvider(model, anyTypeCollection, otherTypeCollection));
        }

        /// <summary>
        /// Adds the declaration and initialization code to the specified collection.
        /// </summary>
        /// <param name="statements">The collection to which new statements will be added.</param>
        /// <param name="context">The generation context.</param>
        /// <param name="options">The code generation options.</param>
        /// <param name="model">The model that was used to map the object.</param>
        /// <param name="anyTypeCollection">The expression of the storage.</param>
        /// <param name="otherTypeCollection">The expression used for the initial statistics.</param>
        public static void AddContentStatsStatements(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions options, DataUnit model, Expression anyTypeCollection, Expression otherTypeCollection)
        {
            // Initialization combines the empty statistics, the initial content and the operator
            // model, as built in CreateInitialValue.
            DelayStateCodeGen.AddDelayStatement(statements, context, options, model, new ContentStatsMemberProvider(model, anyTypeCollection, otherTypeCollection));
        }

        /// <summary>
        /// Adds the declaration and initialization code for the element at the specified index.
        /// </summary>
        /// <param name="statements">The collection to which new statements will be added.</param>
        /// <param name="context">The generation context.</param>
        /// <param name="options">The code generation options.</param>
        /// <param name="index">The element index.</param>
        /// <param name="model">The model that was used to map the object.</param>
        /// <param name="anyTypeCollection">The expression of the storage.</param>
        /// <param name="otherTypeCollection">The expression used for the initial statistics.</param>
        public static void AddContentStatsStatementsAt(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions options, int index, DataUnit model, Expression anyTypeCollection, Expression otherTypeCollection)
        {
            // The index selects which array element gets declared; the provider is the same one
            // used for scalar statements.
            DelayStateCodeGen.AddDelayStatementAt(statements, context, options, index, model, new ContentStatsMemberProvider(model, anyTypeCollection, otherTypeCollection));
        }

        /// <summary>
        /// Appends the statements for the mapped object.
        /// </summary>
        /// <param name="statements">The collection to which new statements will be added.</param>
        /// <param name="context">The generation context.</param>
        /// <param name="options">The code generation options.</param>
        /// <param name="model">The model that was used to map the object.</param>
        /// <param name="anyTypeCollection">The expression of the storage.</param>
        /// <param name="otherTypeCollection">The expression used for the initial statistics.</param>
        public static void AppendContentStatsStatements(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions options, DataUnit model, Expression anyTypeCollection, Expression otherTypeCollection)
        {
            // All of the kept-value behaviour is delegated to the base class; what this call emits
            // for the mapped object is decided there.
            DelayStateCodeGen.AddDelayUnsupported(statements, context, options, model, new ContentStatsMemberProvider(model, anyTypeCollection, otherTypeCollection));
        }

        /// <summary>
        /// Adds the statements that update the kept value.
        /// </summary>
        /// <param name="statements">The collection to which new statements will be added.</param>
        /// <param name="context">The generation context.</param>
        /// <param name="options">The code generation options.</param>
        /// <param name="model">The model that was used to map the object.</param>
        /// <param name="anyTypeCollection">The expression of the storage.</param>
        /// <param name="otherTypeCollection">The expression used for the initial statistics.</param>
        public static void InsertContentStatsStatements(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions options, DataUnit model, Expression anyTypeCollection, Expression otherTypeCollection)
        {
            // Update statements replace the kept statistics with the ContentStats reading at the
            // current point.
            DelayStateCodeGen.AddDelayUpdate(statements, context, options, model, new ContentStatsMemberProvider(model, anyTypeCollection, otherTypeCollection));
        }

        /// <summary>
        /// Provides the type, the initial value and the update value of the kept content statistics.
        /// </summary>
        public class ContentStatsMemberProvider : DelayStateCodeGen.DelayValueSource
        {
            private DataUnit model;
            private Expression anyTypeCollection;
            private Expression otherTypeCollection;

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            /// <param name="model">The model that was used to map the object.</param>
            /// <param name="anyTypeCollection">The expression of the storage.</param>
            /// <param name="otherTypeCollection">The expression used for the initial statistics.</param>
            public ContentStatsMemberProvider(DataUnit model, Expression anyTypeCollection, Expression otherTypeCollection)
            {
                this.model = model;
                this.anyTypeCollection = anyTypeCollection;
                this.otherTypeCollection = otherTypeCollection;
            }

            /// <summary>
            /// Provides the type of the kept value.
            /// </summary>
            /// <param name="context">The generation context.</param>
            /// <returns>The code type reference.</returns>
            public override System.CodeDom.CodeTypeReference CreateTypeReference(SimulationCodeTypes context)
            {
                // The statistics are integer timing statistics, which matches the Int32 content
                // they summarise.
                return context.IntTimingStatsType();
            }

            /// <summary>
            /// Creates a code expression to initialize the value of the type
            /// described by <see cref="CreateTypeReference"/>.
            /// </summary>
            /// <param name="context">The generation context.</param>
            /// <returns>The code expression.</returns>
            public override CodeExpression CreateInitialValue(SimulationCodeTypes context)
            {
                // The initial statistics start from the EmptyInt32s value of the timing-stats
                // module, and the initial content is then added to it.
                var t1 = new CodePropertyReferenceExpression(context.TimingStatsModuleExpression(), "EmptyInt32s");
                // The three-argument add combines the empty statistics, the initial content and
                // the value rendered by the operator model, which is resolved by the same indexing
                // rule as the content.
                return SumAddGenerator.CreateAddThreeInvoke(context, t1, this.GetContentModel(context).GetCapacity(context), this.GetOperatorModel(context).Render5(context));
            }

            /// <summary>
            /// Provides the storage content statistics at the current point.
            /// </summary>
            /// <param name="context">The generation context.</param>
            /// <returns>The code expression.</returns>
            public override CodeExpression CreateUpdateValue(SimulationCodeTypes context)
            {
                // Updates read the storage's own statistics at the point instead of adding to the
                // kept value, so the initial value matters only until the first update.
                var typeExpression = context.StorageModuleExpression();
                var metricsArg = new CodePropertyReferenceExpression(this.GetContentModel(context).GetReference(context), "Value");
                var pointArg = new CodeArgumentReferenceExpression("point");
                return new CodeMethodInvokeExpression(
                    new CodePropertyReferenceExpression(
                        new CodeMethodInvokeExpression(
                            typeExpression,
                            "ContentStats",
                            metricsArg),
                        "Invoke"),
                    "Invoke",
                    pointArg);
            }

            /// <summary>
            /// Gets a model for calculating the content.
            /// </summary>
            private ValueWrapper GetContentModel(SimulationCodeTypes context)
            {
                // When the mapped object sits inside an array, the storage expression is indexed
                // with the array's parameters, so each element reads its own storage.
                var arrayIndexModel = this.model.GetContext().GetLayer();
                var indices = arrayIndexModel != null ? arrayIndexModel.Parameters() : null;
                return arrayIndexModel == null
                    ? (ValueWrapper)(object)anyTypeCollection.CreateExpression(context)
                    : (ValueWrapper)(object)anyTypeCollection.CreateIndexedExpression(context, indices);
            }

            /// <summary>
            /// Gets the operator model used for the initial statistics.
            /// </summary>
            private IRoundOperator GetOperatorModel(SimulationCodeTypes context)
            {
                // This resolves the second expression with the same indexing rule as the content
                // model, so the two always refer to the same array element.
                var arrayIndexModel = this.model.GetContext().GetLayer();
                var indices = arrayIndexModel != null ? arrayIndexModel.Parameters() : null;
                return arrayIndexModel == null
                    ? (IRoundOperator)(object)otherTypeCollection.CreateExpression(context)
                    : (IRoundOperator)(object)otherTypeCollection.CreateIndexedExpression(context, indices);
            }
        }
    }
}
