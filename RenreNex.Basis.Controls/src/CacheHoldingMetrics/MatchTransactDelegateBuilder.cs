/*
 * Generates a delegate expression for a block that matches a transact against a chain and then
 * passes it on. The lambda calls the match-chain module's MatchTransact with the transact's
 * TransactId and the chain value. Through the proc workflow it combines that call with returning
 * the same transact. Input and output are both the transact type. The body is rendered to text and
 * spliced into a snippet lambda.
 */
using System.CodeDom;
using CacheMetricExpressions;
using Core;
using ModelGraph;
using Model;

namespace CacheHoldingMetrics
{
    public class MatchTransactDelegateBuilder : CodeGenBase
    {
        public static CodeExpression BuildMatchTransactDelegate(SimulationCodeTypes types, INegateOperator matchChain)
        {
            CodeExpression blockModule = types.BlockModuleExpression();
            CodeExpression transactType = types.TransactTypeExpression();
            CodeTypeReferenceExpression matchChainModule = types.MatchChainModuleExpression();
            CodeExpression transact = new CodeArgumentReferenceExpression("transact");
            // MatchTransact receives only this id, not the transact itself as the Link calls do.
            CodeExpression transactId = new CodePropertyReferenceExpression(transact, "TransactId");
            CodeExpression chainValue = new CodePropertyReferenceExpression(matchChain.Render(types), "Value");
            CodeExpression match = new CodeMethodInvokeExpression(matchChainModule, "MatchTransact", transactId, chainValue);
            CodeExpression proc = new CodeFieldReferenceExpression(types.ProcWorkflowExpression(), "proc");
            CodeExpression returnTransact = new CodeMethodInvokeExpression(proc, "Return", transact);
            CodeExpression body = new CodeMethodInvokeExpression(proc, "Combine", match, returnTransact);

            string transactTypeName = CodeGenerator.GenerateExpression(transactType);
            string delegateMethod = "ArrCDelegateTimePoint<" + transactTypeName + ", " + transactTypeName + ">";
            CodeExpression lambda = new CodeSnippetExpression("(transact, time, point) => " + CodeGenerator.GenerateExpression(body));
            return new CodeMethodInvokeExpression(blockModule, delegateMethod, lambda);
        }
    }
}
