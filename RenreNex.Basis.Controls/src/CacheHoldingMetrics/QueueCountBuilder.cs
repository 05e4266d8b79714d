/*
 * Builds a CodeDom expression that asks the link-chain module for a chain's QueueCount and
 * evaluates it at the current point through its Invoke property's Invoke method.
 */
using System.CodeDom;
using CacheMetricExpressions;
using ModelGraph;
using Model;

namespace CacheHoldingMetrics
{
    public class QueueCountBuilder : CodeGenBase
    {
        public static CodeExpression BuildQueueCount(SimulationCodeTypes types, ILogOperator chain)
        {
            CodeTypeReferenceExpression linkChainModule = types.LinkChainModuleExpression();
            CodeExpression chainValue = new CodePropertyReferenceExpression(chain.Render(types), "Value");
            // Referenced by name only, so the output compiles only where point is in scope.
            CodeExpression point = new CodeArgumentReferenceExpression("point");
            CodeExpression query = new CodeMethodInvokeExpression(linkChainModule, "QueueCount", chainValue);
            CodeExpression invoker = new CodePropertyReferenceExpression(query, "Invoke");
            return new CodeMethodInvokeExpression(invoker, "Invoke", point);
        }
    }
}
