/*
 * Builds a CodeDom expression that requests QueueCountStats for a chain from the link-chain
 * module, then invokes the result's Invoke property with the current point.
 */
using System.CodeDom;
using CacheMetricExpressions;
using ModelGraph;
using Model;

namespace CacheHoldingMetrics
{
    public class QueueCountStatsBuilder : CodeGenBase
    {
        public static CodeExpression BuildQueueCountStats(SimulationCodeTypes types, ILogOperator chain)
        {
            CodeTypeReferenceExpression linkChainModule = types.LinkChainModuleExpression();
            CodeExpression chainValue = new CodePropertyReferenceExpression(chain.Render(types), "Value");
            // Emitted as a bare name, so a parameter called point must exist where this code
            // lands.
            CodeExpression point = new CodeArgumentReferenceExpression("point");
            CodeExpression query = new CodeMethodInvokeExpression(linkChainModule, "QueueCountStats", chainValue);
            CodeExpression invoker = new CodePropertyReferenceExpression(query, "Invoke");
            return new CodeMethodInvokeExpression(invoker, "Invoke", point);
        }
    }
}
