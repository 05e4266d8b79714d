/*
 * Generates a CodeDom call to the signal module's Merge, passing both operands rendered with the
 * same types, first before second.
 */
using System.CodeDom;
using CacheMetricExpressions;
using ModelGraph;
using Model;

namespace CacheHoldingMetrics
{
    public class ExpressionFactory : CodeGenBase
    {
        public static CodeExpression BuildMerge(SimulationCodeTypes types, ExpressionBase first, ExpressionBase second)
        {
            return new CodeMethodInvokeExpression(types.SignalModuleExpression(), "Merge", first.Render(types), second.Render(types));
        }
    }
}
