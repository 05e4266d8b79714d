/*
 * Builds an expression that wraps a transfer block in a time-point delegate. The generic type
 * arguments are printed to text with Core.CodeGenerator and folded into the method names, because
 * a CodeDom method name is a plain string. The lambda is injected as a snippet, since CodeDom has
 * no lambda expression node.
 */
using System.CodeDom;
using Core;
using ModelGraph;
using Model;

namespace CacheMetricExpressions
{
    public class TransferDelegateBuilder : CodeGenBase
    {
        public static CodeExpression BuildTransferDelegate(
            SimulationCodeTypes h, ISubtractOperator bw)
        {
            CodeExpression dr = h.BlockModuleExpression();
            CodeExpression proc = h.BlocksExpression();
            
            CodeExpression type0 = h.TransactTypeExpression();
            
            CodeExpression type1 = new CodeTypeReferenceExpression(
                typeof(Microsoft.FSharp.Core.Unit));
            
            string cls0 = global::Core.CodeGenerator.GenerateExpression(type0);
            
            string generic = "Transfer<" + cls0 + ", " + global::Core.CodeGenerator.GenerateExpression(type1) + ">";
            
            CodeExpression expr0 = new CodeMethodInvokeExpression(
                proc,
                generic,            
                bw.Render(h));
            
            CodeExpression expr1 = new CodeArgumentReferenceExpression("transact");
            
            // Emits Run on the block module with transact and the Transfer call on bw. transact is
            // the first parameter of the snippet lambda below, so the two names must match.
            CodeExpression bind = new CodeMethodInvokeExpression(
                dr,
                "Run",
                expr1,
                expr0);
            
            string cls = global::Core.CodeGenerator.GenerateExpression(type0);
            string cls1 = global::Core.CodeGenerator.GenerateExpression(type1);
            
            string arrCDT = "ArrCDelegateTimePoint<" + cls + ", " + cls1 + ">";
            
            string v1 = global::Core.CodeGenerator.GenerateExpression(bind);
            
            CodeExpression delegateExpression = new CodeSnippetExpression(
                "(transact, time, point) => " + v1);
            
            // The result is ArrCDelegateTimePoint, with the transaction type and Unit as type
            // arguments, called on the block module with the lambda.
            return new CodeMethodInvokeExpression(dr, arrCDT, delegateExpression);
        }
    }
}
