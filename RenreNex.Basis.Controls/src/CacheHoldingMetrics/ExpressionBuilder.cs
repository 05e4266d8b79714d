/*
 * Generates a CodeDom call to the block module's generic ArrCDelegateTimePoint factory, passing a
 * lambda that links the incoming transact into a chain by priority and yields F# Unit. The
 * LinkChainModule call is built as a CodeDom tree, turned into source text and spliced into a
 * snippet, because CodeDom has no lambda node.
 */
using System.CodeDom;
using CacheMetricExpressions;
using Core;
using ModelGraph;
using Model;

namespace CacheHoldingMetrics
{
    public class ExpressionBuilder : CodeGenBase
    {
        /// <summary>
        /// Same shape as the plain link delegate, but calls LinkByPriority with the priority,
        /// an integer as Block.priority renders it (RenderNegated), ahead of the transact and chain value.
        /// </summary>
        public static CodeExpression BuildLinkByPriorityDelegate(SimulationCodeTypes types, ILogOperator chain, IRoundOperator priority)
        {
            CodeExpression blockModule = types.BlockModuleExpression();
            CodeExpression transactType = types.TransactTypeExpression();
            CodeExpression unitType = new CodeTypeReferenceExpression(typeof(Microsoft.FSharp.Core.Unit));
            CodeTypeReferenceExpression linkChainModule = types.LinkChainModuleExpression();
            CodeExpression transact = new CodeArgumentReferenceExpression("transact");
            CodeExpression chainValue = new CodePropertyReferenceExpression(chain.Render(types), "Value");
            CodeExpression link = new CodeMethodInvokeExpression(linkChainModule, "LinkByPriority", priority.RenderNegated(types), transact, chainValue);

            string inputTypeName = CodeGenerator.GenerateExpression(transactType);
            string outputTypeName = CodeGenerator.GenerateExpression(unitType);
            // The method reference is a plain string, so the generic arguments are written into
            // the name as text. For input type T this gives ArrCDelegateTimePoint<T, U>, where U
            // is the rendered Unit type.
            string delegateMethod = "ArrCDelegateTimePoint<" + inputTypeName + ", " + outputTypeName + ">";
            CodeExpression lambda = new CodeSnippetExpression("(transact, time, point) => " + CodeGenerator.GenerateExpression(link));
            return new CodeMethodInvokeExpression(blockModule, delegateMethod, lambda);
        }
    }
}
