/*
 * Emits a block whose lambda returns TransactModule.WithPriority(transact, -priority) for each
 * transact. The lambda is passed to the block module's ArrCDelegateTimePoint method, with the
 * transact type text used for both generic arguments.
 */
using System.CodeDom;

using CacheMetricExpressions;
using Core;
using ModelGraph;
using Model;

namespace CacheHoldingMetrics
{
    public class PriorityMapBuilder : CodeGenBase
    {
        public static CodeExpression CreatePriorityMapExpression(
            SimulationCodeTypes types,
            IRoundOperator priorityExpr)
        {
            CodeExpression blockModule = types.BlockModuleExpression();
            CodeExpression transactType = types.TransactTypeExpression();
            CodeExpression argTransactRef = new CodeArgumentReferenceExpression("transact");
            // The priority expression is rendered negated, so a source priority of 5 reaches
            // WithPriority as -5.
            CodeExpression expr1 =
                new CodeMethodInvokeExpression(
                    types.TransactModuleExpression(),
                    "WithPriority",
                    argTransactRef,
                    priorityExpr.RenderNegated(types));
            string transactTypeName = CodeGenerator.GenerateExpression(transactType);
            string methodName = "ArrCDelegateTimePoint<" + transactTypeName + ", " + transactTypeName + ">";
            // The lambda parameter is named "transact" to match argTransactRef, since the body is
            // joined in as generated text.
            CodeExpression r1 = new CodeSnippetExpression(
                "(transact, time, point) => " + CodeGenerator.GenerateExpression(expr1));
            return new CodeMethodInvokeExpression(
                blockModule,
                methodName,
                r1);
        }
    }
}
