/*
 * Generates a delegate expression whose lambda calls the link-chain module's Link with the
 * incoming transact and the chain's Value. The delegate maps the transact type to F# Unit, so its
 * output carries no transact. The Link call is built in CodeDom, converted to source text and
 * wrapped in a snippet lambda passed to the block module's generic ArrCDelegateTimePoint.
 */
using System.CodeDom;
using CacheMetricExpressions;
using Core;
using ModelGraph;
using Model;

namespace CacheHoldingMetrics
{
    public class LinkDelegateBuilder : CodeGenBase
    {
        public static CodeExpression BuildLinkDelegate(SimulationCodeTypes types, ILogOperator chain)
        {
            CodeExpression blockModule = types.BlockModuleExpression();
            CodeExpression transactType = types.TransactTypeExpression();
            CodeExpression unitType = new CodeTypeReferenceExpression(typeof(Microsoft.FSharp.Core.Unit));
            CodeTypeReferenceExpression linkChainModule = types.LinkChainModuleExpression();
            CodeExpression transact = new CodeArgumentReferenceExpression("transact");
            CodeExpression chainValue = new CodePropertyReferenceExpression(chain.Render(types), "Value");
            // The transact comes before the chain value here, while the priority variant puts the
            // priority first.
            CodeExpression link = new CodeMethodInvokeExpression(linkChainModule, "Link", transact, chainValue);

            string inputTypeName = CodeGenerator.GenerateExpression(transactType);
            string outputTypeName = CodeGenerator.GenerateExpression(unitType);
            string delegateMethod = "ArrCDelegateTimePoint<" + inputTypeName + ", " + outputTypeName + ">";
            CodeExpression lambda = new CodeSnippetExpression("(transact, time, point) => " + CodeGenerator.GenerateExpression(link));
            return new CodeMethodInvokeExpression(blockModule, delegateMethod, lambda);
        }
    }
}
