namespace CacheMetricExpressions
{
    using System.CodeDom;
    using ModelGraph;
    using Model;

    /// <summary>
    /// Generates the code that reads the content statistics of a storage.
    /// </summary>
    public class ContentStatsExpression : CodeGenBase
    {
        /// <summary>
        /// Generates a code to produce the content statistics of the storage at the current point.
        /// </summary>
        /// <param name="context">The generation context.</param>
        /// <param name="model">The model to use when generating the code related to the object.</param>
        /// <returns>The code expression.</returns>
        public static CodeExpression BuildContentStats(SimulationCodeTypes context, ValueWrapper model)
        {
            var typeExpression = context.StorageModuleExpression();
            var metricsArg = new CodePropertyReferenceExpression(model.GetReference(context), "Value");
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
    }
}
