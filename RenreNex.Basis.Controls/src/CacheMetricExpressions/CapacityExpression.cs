namespace CacheMetricExpressions
{
    using System.CodeDom;
    using ModelGraph;
    using Model;

    /// <summary>
    /// Generates the code that reads the capacity of a storage.
    /// </summary>
    public class CapacityExpression : CodeGenBase
    {
        /// <summary>
        /// Generates a code to produce the capacity of the storage.
        /// </summary>
        /// <param name="context">The generation context.</param>
        /// <param name="model">The model to use when generating the code related to the object.</param>
        /// <returns>The code expression.</returns>
        public static CodeExpression BuildCapacity(SimulationCodeTypes context, ValueWrapper model)
        {
            // Unlike the other storage metrics, capacity is read with no point argument and no
            // Invoke chain, so this expression can be placed outside a method that has a point
            // parameter.
            var typeExpression = context.StorageModuleExpression();
            // The storage is reached through the Value property of the referenced model, the same
            // way every expression in this family reaches it.
            var metricsArg = new CodePropertyReferenceExpression(model.GetReference(context), "Value");
            return new CodeMethodInvokeExpression(
                typeExpression,
                "Capacity",
                metricsArg);
        }
    }
}
