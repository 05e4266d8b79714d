namespace App.CodeGeneration
{
    using System.CodeDom;
    using App.Generators;
    using CacheMetricExpressions;
    using CodeDomAdapters;
    using global::ModelGraph;
    using global::Model;

    /// <summary>
    /// Generates the members that keep the content utilisation of a storage.
    /// </summary>
    public class ContentUtilisationMemberGenerator : DelayStateCodeGen
    {
        /// <summary>
        /// Creates a floating-point expression for the kept value.
        /// </summary>
        /// <param name="context">The generation context.</param>
        /// <param name="model">The model that was used to map the object.</param>
        /// <returns>The code expression.</returns>
        public static CodeExpression GenerateDelayValue(SimulationCodeTypes context, DataUnit model)
        {
            // The kept Int32 value is converted to double wherever a floating-point value is
            // expected.
            return ConvertHelper.ToDouble(GetZeroExpression(context, model));
        }

        /// <summary>
        /// Creates an expression for the kept value.
        /// </summary>
        /// <param name="context">The generation context.</param>
        /// <param name="model">The model that was used to map the object.</param>
        /// <returns>The code expression.</returns>
        public static CodeExpression GetZeroExpression(SimulationCodeTypes context, DataUnit model)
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
        public static CodeExpression GetUtilisationInvokeExpression(SimulationCodeTypes context, DataUnit model)
        {
            // The same kept value is also exposed as a boolean through the conversion helper.
            return ConvertHelper.ToBoolean(GetZeroExpression(context, model));
        }

        /// <summary>
        /// Prepares for generating code by creating the required fields in the class.
        /// </summary>
        /// <param name="members">The class members to which new class members will be added.</param>
        /// <param name="context">The generation context.</param>
        /// <param name="options">The code generation options.</param>
        /// <param name="model">The model that was used to map the object.</param>
        /// <param name="anyTypeCollection">The expression of the storage.</param>
        public static void AddContentUtilisationMembers(CodeTypeMemberCollection members, SimulationCodeTypes context, CodeGenOptions options, DataUnit model, Expression anyTypeCollection)
        {
            // A new provider is created on every call, so the field, the statements and the
            // updates generated from separate calls all describe the same value.
            DelayStateCodeGen.AddDelayField(members, context, options, model, new ContentUtilisationMemberProvider(model, anyTypeCollection));
        }

        /// <summary>
        /// Adds the declaration and initialization code to the specified collection.
        /// </summary>
        /// <param name="statements">The collection to which new statements will be added.</param>
        /// <param name="context">The generation context.</param>
        /// <param name="options">The code generation options.</param>
        /// <param name="model">The model that was used to map the object.</param>
        /// <param name="anyTypeCollection">The expression of the storage.</param>
        public static void AddContentUtilisationStatements(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions options, DataUnit model, Expression anyTypeCollection)
        {
            // Unlike the kept content, this value is initialized to a constant zero and does not
            // read the storage.
            DelayStateCodeGen.AddDelayStatement(statements, context, options, model, new ContentUtilisationMemberProvider(model, anyTypeCollection));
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
        public static void AddContentUtilisationStatementsAt(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions options, int index, DataUnit model, Expression anyTypeCollection)
        {
            // The index selects which array element gets declared; the provider is the same one
            // used for scalar statements.
            DelayStateCodeGen.AddDelayStatementAt(statements, context, options, index, model, new ContentUtilisationMemberProvider(model, anyTypeCollection));
        }

        /// <summary>
        /// Appends the statements for the mapped object.
        /// </summary>
        /// <param name="statements">The collection to which new statements will be added.</param>
        /// <param name="context">The generation context.</param>
        /// <param name="options">The code generation options.</param>
        /// <param name="model">The model that was used to map the object.</param>
        /// <param name="anyTypeCollection">The expression of the storage.</param>
        public static void AppendContentUtilisationStatements(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions options, DataUnit model, Expression anyTypeCollection)
        {
            // All of the kept-value behaviour is delegated to the base class; what this call emits
            // for the mapped object is decided there.
            DelayStateCodeGen.AddDelayUnsupported(statements, context, options, model, new ContentUtilisationMemberProvider(model, anyTypeCollection));
        }

        /// <summary>
        /// Adds the statements that update the kept value.
        /// </summary>
        /// <param name="statements">The collection to which new statements will be added.</param>
        /// <param name="context">The generation context.</param>
        /// <param name="options">The code generation options.</param>
        /// <param name="model">The model that was used to map the object.</param>
        /// <param name="anyTypeCollection">The expression of the storage.</param>
        public static void InsertContentUtilisationStatements(CodeStatementCollection statements, SimulationCodeTypes context, CodeGenOptions options, DataUnit model, Expression anyTypeCollection)
        {
            // Update statements use CreateUpdateValue, which reads the utilisation at the current
            // point.
            DelayStateCodeGen.AddDelayUpdate(statements, context, options, model, new ContentUtilisationMemberProvider(model, anyTypeCollection));
        }

        /// <summary>
        /// Provides the type, the initial value and the update value of the kept content utilisation.
        /// </summary>
        public class ContentUtilisationMemberProvider : DelayStateCodeGen.DelayValueSource
        {
            private DataUnit model;
            private Expression anyTypeCollection;

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            /// <param name="model">The model that was used to map the object.</param>
            /// <param name="anyTypeCollection">The expression of the storage.</param>
            public ContentUtilisationMemberProvider(DataUnit model, Expression anyTypeCollection)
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
                // The kept utilisation is declared as Int32, the same type used for the kept
                // content.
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
                // Utilisation always starts at 0 and does not depend on the storage, so this
                // method needs no model.
                return new CodePrimitiveExpression(0);
            }

            /// <summary>
            /// Provides the storage content utilisation at the current point.
            /// </summary>
            /// <param name="context">The generation context.</param>
            /// <returns>The code expression.</returns>
            public override CodeExpression CreateUpdateValue(SimulationCodeTypes context)
            {
                // The storage model is resolved inline here, but it follows the same rule as
                // elsewhere: it is indexed only when the mapped object is inside an array.
                var arrayIndexModel = this.model.GetContext().GetLayer();
                var indices = arrayIndexModel != null ? arrayIndexModel.Parameters() : null;
                var typeExpression = context.StorageModuleExpression();
                // The indexed or unindexed storage reference is chosen here, and the Value
                // property is then taken from it in either case.
                var metricsArg = new CodePropertyReferenceExpression(arrayIndexModel != null ? ((ValueWrapper)(object)anyTypeCollection.CreateIndexedExpression(context, indices)).GetReference(context) : ((ValueWrapper)(object)anyTypeCollection.CreateExpression(context)).GetReference(context), "Value");
                var pointArg = new CodeArgumentReferenceExpression("point");
                return new CodeMethodInvokeExpression(
                    new CodePropertyReferenceExpression(
                        new CodeMethodInvokeExpression(
                            typeExpression,
                            "ContentUtilisation",
                            metricsArg),
                        "Invoke"),
                    "Invoke",
                    pointArg);
            }
        }
    }
}
