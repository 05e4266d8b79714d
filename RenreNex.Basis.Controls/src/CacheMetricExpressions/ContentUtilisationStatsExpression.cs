namespace CacheMetricExpressions
{
    using System.CodeDom;
    using ModelGraph;
    using Model;

    /// <summary>
    /// Generates the code that reads the content utilisation statistics of a storage.
    /// </summary>
    public class ContentUtilisationStatsExpression : CodeGenBase
    {
        /// <summary>
        /// Generates a code to produce the content utilisation statistics of the storage at the current point.
        /// </summary>
        /// <param name="context">The generation context.</param>
        /// <param name="model">The model to use when generating the code related to the object.</param>
        /// <returns>The code expression.</returns>
        public static CodeExpression BuildContentUtilisationStats(SimulationCodeTypes context, ValueWrapper model)
        {
            // The utilisation statistics are generated as
            // Storage.ContentUtilisationStats(metrics.Value).Invoke.Invoke(point), so they are
            // evaluated at the point of the enclosing generated method.
            var typeExpression = context.StorageModuleExpression();
            var metricsArg = new CodePropertyReferenceExpression(model.GetReference(context), "Value");
            // The name point must match the parameter of the generated method that contains this
            // expression.
            var pointArg = new CodeArgumentReferenceExpression("point");
            return new CodeMethodInvokeExpression(
                new CodePropertyReferenceExpression(
                    new CodeMethodInvokeExpression(
                        typeExpression,
                        "ContentUtilisationStats",
                        metricsArg),
                    "Invoke"),
                "Invoke",
                pointArg);
        }
    }
}
