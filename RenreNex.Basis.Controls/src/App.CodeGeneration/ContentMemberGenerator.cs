namespace App.CodeGeneration
{
    using System.CodeDom;
    using App.Generators;
    using CacheMetricExpressions;
    using CodeDomAdapters;
    using global::ModelGraph;
    using global::Model;

    /// <summary>
    /// Generates the members that keep the current content of a storage.
    /// </summary>
    public class ContentMemberGenerator : DelayStateCodeGen
    {
        /// <summary>
        /// Creates a floating-point expression for the kept value.
        /// </summary>
        /// <param name="context">The generation context.</param>
        /// <param name="model">The model that was used to map the object.</param>
        /// <returns>The code expression.</returns>
        public static CodeExpression GenerateDelayValue(SimulationCodeTypes context, DataUnit model)
        {
            // The kept content is held as an Int32 field, so it is converted to double wherever a
            // floating-point value is expected.
            return ConvertHelper.ToDouble(GetBaseContentExpression(context, model));
        }

        /// <summary>
        /// Creates an expression for the kept value.
        /// </summary>
        /// <param name="context">The generation context.</param>
        /// <param name="model">The model that was used to map the object.</param>
        /// <returns>The code expression.</returns>
        public static CodeExpression GetBaseContentExpression(SimulationCodeTypes context, DataUnit model)
        {
            // The base class decides how the kept field is read; this class only adds the
            // conversions to double and boolean on top of it.
            return DelayStateCodeGen.GenerateDelayValue(context, model);
        }

        /// <summary>
        /// Creates a boolean expression for the kept value.
        /// </summary>
        /// <param name="context">The generation context.</param>
        /// <param name="model">The model that was used to map the object.</param>
        /// <returns>The code expression.</returns>
        public static CodeExpression GetUtilisationExpression(SimulationCodeTypes context, DataUnit model)
        {
            // The same kept Int32 content is also exposed as a boolean through the conversion
            // helper.
            return ConvertHelper.ToBoolean(GetBaseContentExpression(context, model));
        }

        /// <summary>
        /// Prepares for generating code by creating the required fields in the class.
        /// </summary>
        /// <param name="members">The class members to which new class members will be added.</param>
        /// <param name="context">The generation context.</param>
        /// <param name="options">The code generation options.</param>
        /// <param name="model">The model that was used to map the object.</param>
        /// <param name="anyTypeCollection">The expression of the storage.</param>
        public static void AddContentMembers(CodeTypeMemberCollection members, SimulationCodeTypes context, CodeGenOptions options, DataUnit model, Expression anyTypeCollection)
        {
            // A new provider is created on every call, and it holds only the model and the storage
            // expression, so the field, the statements and the updates generated from separate
            // calls all describe the same value.
            DelayStateCodeGen.AddDelayField(members, context, options, model, new ContentMemberProvider(model, anyTypeCollection));
        }

        /// <summary>
        /// Adds the declaration and initialization code to the specified collection.
        /// </summary>
        /// <param name="statements">The collection to which new statements will be added.</param>
        /// <param name="context">The generation context.</param>
        /// <param name="options">The code generation options.</param>
        /// <param name="model">The model that was used to map the object.</param>
        /// <param name="anyTypeCollection">The expression of the storage.</param>
        public static void AddContentStatements(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions options, DataUnit model, Expression anyTypeCollection)
        {
            // Declaration and initialization use the provider's CreateInitialValue, which reads
            // the initial value from the content model.
            DelayStateCodeGen.AddDelayStatement(statements, context, options, model, new ContentMemberProvider(model, anyTypeCollection));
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
        public static void AddContentStatementsAt(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions options, int index, DataUnit model, Expression anyTypeCollection)
        {
            // The index selects which array element gets declared; the provider is the same one
            // used for scalar statements.
            DelayStateCodeGen.AddDelayStatementAt(statements, context, options, index, model, new ContentMemberProvider(model, anyTypeCollection));
        }

        /// <summary>
        /// Appends the statements for the mapped object.
        /// </summary>
        /// <param name="statements">The collection to which new statements will be added.</param>
        /// <param name="context">The generation context.</param>
        /// <param name="options">The code generation options.</param>
        /// <param name="model">The model that was used to map the object.</param>
        /// <param name="anyTypeCollection">The expression of the storage.</param>
        public static void AppendContentStatements(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions options, DataUnit model, Expression anyTypeCollection)
        {
            // All of the kept-value behaviour is delegated to the base class; what this call emits
            // for the mapped object is decided there.
            DelayStateCodeGen.AddDelayUnsupported(statements, context, options, model, new ContentMemberProvider(model, anyTypeCollection));
        }

        /// <summary>
        /// Adds the statements that update the kept value.
        /// </summary>
        /// <param name="statements">The collection to which new statements will be added.</param>
        /// <param name="context">The generation context.</param>
        /// <param name="options">The code generation options.</param>
        /// <param name="model">The model that was used to map the object.</param>
        /// <param name="anyTypeCollection">The expression of the storage.</param>
        public static void InsertContentStatements(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions options, DataUnit model, Expression anyTypeCollection)
        {
            // Update statements use CreateUpdateValue, which reads the content at the current
            // point.
            DelayStateCodeGen.AddDelayUpdate(statements, context, options, model, new ContentMemberProvider(model, anyTypeCollection));
        }

        /// <summary>
        /// Provides the type, the initial value and the update value of the kept content.
        /// </summary>
        public class ContentMemberProvider : DelayStateCodeGen.DelayValueSource
        {
            private DataUnit model;
            private Expression anyTypeCollection;

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            /// <param name="model">The model that was used to map the object.</param>
            /// <param name="anyTypeCollection">The expression of the storage.</param>
            public ContentMemberProvider(DataUnit model, Expression anyTypeCollection)
            {
                this.model = model;
                this.anyTypeCollection = anyTypeCollection;
            }

            /// <summary>
            /// Provides the type of the kept value.
            /// </summary>
            /// <param name="context">The generation context.</param>
            /// <returns>The code type reference.</returns>
            public override System.CodeDom.CodeTypeReference CreateTypeReference(SimulationCodeTypes context)
            {
                // The kept content is declared as Int32, which matches the integer content the
                // storage reports.
                return context.Int32Type();
            }

            /// <summary>
            /// Creates a code expression to initialize the value of the type
            /// described by <see cref="CreateTypeReference"/>.
            /// </summary>
            /// <param name="context">The generation context.</param>
            /// <returns>The code expression.</returns>
            public override CodeExpression CreateInitialValue(SimulationCodeTypes context)
            {
                // The initial value comes from the content model itself rather than a constant, so
                // an indexed storage gets the initial value of its own element.
                return this.GetContentModel(context).GetCapacity(context);
            }

            /// <summary>
            /// Provides the storage content at the current point.
            /// </summary>
            /// <param name="context">The generation context.</param>
            /// <returns>The code expression.</returns>
            public override CodeExpression CreateUpdateValue(SimulationCodeTypes context)
            {
                // This builds the same Content(...).Invoke.Invoke(point) shape that
                // ContentExpression produces, but from the model resolved here with or without
                // array indices.
                var typeExpression = context.StorageModuleExpression();
                var metricsArg = new CodePropertyReferenceExpression(this.GetContentModel(context).GetReference(context), "Value");
                var pointArg = new CodeArgumentReferenceExpression("point");
                return new CodeMethodInvokeExpression(
                    new CodePropertyReferenceExpression(
                        new CodeMethodInvokeExpression(
                            typeExpression,
                            "Content",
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
                // The indices are read only when an array index exists; in the scalar case they
                // stay null and are never used.
                var indices = arrayIndexModel != null ? arrayIndexModel.Parameters() : null;
                return arrayIndexModel == null
                    ? (ValueWrapper)(object)anyTypeCollection.CreateExpression(context)
                    : (ValueWrapper)(object)anyTypeCollection.CreateIndexedExpression(context, indices);
            }
        }
    }
}
