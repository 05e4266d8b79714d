namespace CacheHoldingMetrics
{
    using System.CodeDom;
    using Model;
    using CacheMetricExpressions;
    using Core;
    using ModelGraph;
    
    public class BySignalGenerator : CodeGenBase
    {
        public static CodeExpression GenerateBySignal(SimulationCodeTypes types, ExpressionBase signal)
        {
            // Builds the generator that starts when the given signal fires, with the signal
            // rendered through its plain expression.
            return new CodeMethodInvokeExpression(types.GeneratorBlockModuleExpression(), "BySignal0", signal.GetPlainExpression(types));
        }
    }
}
