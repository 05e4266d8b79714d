namespace CacheHoldingMetrics
{
    using System.CodeDom;
    using CacheMetricExpressions;
    using ModelGraph;
    using Model;

    /// <summary>
    /// Generates the code that reads the average holding time of a storage.
    /// </summary>
    public class AverageHoldingTimeExpression : CodeGenBase
    {
        /// <summary>
        /// Generates a code to produce the average holding time of the storage at the current point.
        /// </summary>
        /// <param name="context">The generation context.</param>
        /// <param name="model">The model to use when generating the code related to the object.</param>
        /// <returns>The code expression.</returns>
        public static CodeExpression BuildAverageHoldingTime(SimulationCodeTypes context, ValueWrapper model)
        {
            // The generated call has the shape
            // Storage.AverageHoldingTime(metrics.Value).Invoke.Invoke(point): the module function
            // returns a computation whose Invoke property is itself invoked with the point.
            var typeExpression = context.StorageModuleExpression();
            var metricsArg = new CodePropertyReferenceExpression(model.GetReference(context), "Value");
            // The generated code refers to a method argument named point by name only, so it
            // compiles only inside a generated method that declares a parameter of exactly that
            // name.
            var pointArg = new CodeArgumentReferenceExpression("point");
            return new CodeMethodInvokeExpression(
                new CodePropertyReferenceExpression(
                    new CodeMethodInvokeExpression(
                        typeExpression,
                        "AverageHoldingTime",
                        metricsArg),
                    "Invoke"),
                "Invoke",
                pointArg);
        }
    }
}
