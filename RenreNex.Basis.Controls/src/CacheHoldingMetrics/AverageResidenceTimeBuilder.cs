/*
 * Builds a CodeDom expression that asks the link-chain module for a chain's AverageResidenceTime,
 * then calls Invoke on the result's Invoke property with the current point.
 */
using System.CodeDom;
using CacheMetricExpressions;
using ModelGraph;
using Model;

namespace CacheHoldingMetrics
{
    public class AverageResidenceTimeBuilder : CodeGenBase
    {
        public static CodeExpression BuildAverageResidenceTime(SimulationCodeTypes types, ILogOperator chain)
        {
            CodeTypeReferenceExpression linkChainModule = types.LinkChainModuleExpression();
            CodeExpression chainValue = new CodePropertyReferenceExpression(chain.Render(types), "Value");
            // Emitted by name only, so the generated code compiles only where a parameter called
            // point is in scope.
            CodeExpression point = new CodeArgumentReferenceExpression("point");
            CodeExpression query = new CodeMethodInvokeExpression(linkChainModule, "AverageResidenceTime", chainValue);
            CodeExpression invoker = new CodePropertyReferenceExpression(query, "Invoke");
            return new CodeMethodInvokeExpression(invoker, "Invoke", point);
        }
    }
}
