/*
 * Generates code that, for each transact, runs one of two blocks depending on a condition. The
 * result is a call to a generic ArrCDelegateTimePoint method on the block module, taking a lambda
 * from the transact type to the F# Unit type.
 */
namespace CacheHoldingMetrics
{
    using System;
    using System.CodeDom;
    using Model;
    using CacheMetricExpressions;
    using Core;
    using ModelGraph;
    
    public class ConditionalRunGenerator : CodeGenBase
    {
        public static CodeExpression GenerateConditionalRun(SimulationCodeTypes types, IRoundOperator condition, ISubtractOperator whenTrue, ISubtractOperator whenFalse)
        {
            CodeExpression blocks = types.BlockModuleExpression();
            CodeExpression transactType = types.TransactTypeExpression();
            CodeExpression unitType = new CodeTypeReferenceExpression(typeof(Microsoft.FSharp.Core.Unit));
            CodeExpression transact = new CodeArgumentReferenceExpression("transact");
            // Both Run calls are built up front. At run time the ?: in the lambda evaluates only
            // the chosen one.
            CodeExpression runTrue = new CodeMethodInvokeExpression(blocks, "Run", transact, whenTrue.Render(types));
            CodeExpression runFalse = new CodeMethodInvokeExpression(blocks, "Run", transact, whenFalse.Render(types));
            // The type names and sub-expressions are turned into text and spliced into the generic
            // method name and a lambda snippet. The lambda's first parameter must stay named
            // transact to match the argument references built above.
            String transactTypeName = CodeGenerator.GenerateExpression(transactType);
            String unitTypeName = CodeGenerator.GenerateExpression(unitType);
            String methodName = "ArrCDelegateTimePoint<" + transactTypeName + ", " + unitTypeName + ">";
            String conditionText = CodeGenerator.GenerateExpression(condition.RenderAlt(types));
            String trueText = CodeGenerator.GenerateExpression(runTrue);
            String falseText = CodeGenerator.GenerateExpression(runFalse);
            CodeExpression lambda = new CodeSnippetExpression("(transact, time, point) => " + conditionText + " ? " + trueText + " : " + falseText);
            return new CodeMethodInvokeExpression(blocks, methodName, lambda);
        }
    }
}
