/*
 * Builds a CodeDom expression that obtains a chain's WaitTime from the link-chain module and
 * applies it to the current point through its Invoke property's Invoke method.
 */
using System.CodeDom;
using CacheMetricExpressions;
using ModelGraph;
using Model;

namespace CacheHoldingMetrics
{
    public class WaitTimeBuilder : CodeGenBase
    {
        public static CodeExpression BuildWaitTime(SimulationCodeTypes types, ILogOperator chain)
        {
            CodeTypeReferenceExpression linkChainModule = types.LinkChainModuleExpression();
            CodeExpression chainValue = new CodePropertyReferenceExpression(chain.Render(types), "Value");
            // The name alone is emitted, so the generated code needs a parameter called point in
            // scope.
            CodeExpression point = new CodeArgumentReferenceExpression("point");
            CodeExpression query = new CodeMethodInvokeExpression(linkChainModule, "WaitTime", chainValue);
            CodeExpression invoker = new CodePropertyReferenceExpression(query, "Invoke");
            return new CodeMethodInvokeExpression(invoker, "Invoke", point);
        }
    }
}
