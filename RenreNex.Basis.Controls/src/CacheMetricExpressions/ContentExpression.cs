namespace CacheMetricExpressions
{
    using System.CodeDom;
    using ModelGraph;
    using Model;

    /// <summary>
    /// Generates the code that reads the current content of a storage.
    /// </summary>
    public class ContentExpression : CodeGenBase
    {
        /// <summary>
        /// Generates a code to produce the content of the storage at the current point.
        /// </summary>
        /// <param name="context">The generation context.</param>
        /// <param name="model">The model to use when generating the code related to the object.</param>
        /// <returns>The code expression.</returns>
        public static CodeExpression BuildContent(SimulationCodeTypes context, ValueWrapper model)
        {
            // The content is generated as Storage.Content(metrics.Value).Invoke.Invoke(point), so
            // it is evaluated at the point passed to the enclosing generated method.
            var typeExpression = context.StorageModuleExpression();
            var metricsArg = new CodePropertyReferenceExpression(model.GetReference(context), "Value");
            // The name point must match the parameter of the generated method that contains this
            // expression.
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
    }
}
