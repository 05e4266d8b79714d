/*
 * Builds a time-point delegate whose body calls UnlinkN on the link chain module, wraps the call
 * with the proc type's From, and combines it with Return of the incoming transact through the proc
 * workflow. It follows the same steps as UnlinkBuilder, adding bx as an extra operand. Type names
 * are printed to text with Core.CodeGenerator and spliced into generic method names, and the
 * lambda body becomes a CodeDom snippet.
 */
using System.CodeDom;
using Core;
using ModelGraph;
using Model;

namespace CacheMetricExpressions
{
    public class UnlinkNBuilder : CodeGenBase
    {
        public static CodeExpression BuildUnlinkN(
            SimulationCodeTypes h, ILogOperator o, ISubtractOperator bw, IRoundOperator bx)
        {
            CodeExpression dr = h.BlockModuleExpression();
            h.BlocksExpression();
            CodeTypeReferenceExpression anned = h.LinkChainModuleExpression();
            CodeExpression type_2 = h.TransactTypeExpression();
            
            CodeTypeReferenceExpression unitType = new CodeTypeReferenceExpression(
                typeof(Microsoft.FSharp.Collections.FSharpMap<string, object>));
            
            CodeTypeReferenceExpression collType = new CodeTypeReferenceExpression(
                typeof(Microsoft.FSharp.Core.Unit));
            
            CodeExpression transact0 = h.ProcTypeExpression();
            
            string cls0 = global::Core.CodeGenerator.GenerateExpression(type_2);
            
            string cls1 = global::Core.CodeGenerator.GenerateExpression(unitType);
            
            // The UnlinkN type argument is the printed FSharpMap of string and object type, not
            // the transaction type.
            string generic = "UnlinkN<" + cls1 + ">";

            CodeExpression expr0 = new CodeArgumentReferenceExpression("transact");
            
            CodeExpression fv0 = bw.Render(h);
            
            // bx is rendered through RenderNegated rather than Render5.
            CodeExpression fv1 = bx.RenderNegated(h);

            CodeExpression fv2 = new CodePropertyReferenceExpression(
                o.Render(h),
                "Value");
            
            // The argument order differs from the build order: bx's rendering comes first, then
            // bw, then o's Value.
            CodeExpression apply = new CodeMethodInvokeExpression(
                anned, generic,
                fv1, fv0, fv2);

            CodeExpression catched0 = new CodeMethodInvokeExpression(
                transact0,
                "From",
                apply);

            CodeExpression expr1 = new CodeFieldReferenceExpression(
                h.ProcWorkflowExpression(),
                "proc");

            CodeExpression scc = expr0;
            
            CodeExpression result0 = new CodeMethodInvokeExpression(
                expr1,
                "Return",
                scc);

            // The From-wrapped UnlinkN goes first and Return(transact) second. transact must match
            // the first parameter name in the snippet below.
            CodeExpression result1 = new CodeMethodInvokeExpression(
                expr1,
                "Combine",
                catched0,
                result0);

            // Input and output type arguments are both the transaction type, matching a body that
            // ends in Return of the transact it received.
            string arrCDT = "ArrCDelegateTimePoint<" + cls0 + ", " + cls0 + ">";

            string cls3 = global::Core.CodeGenerator.GenerateExpression(result1);
            
            CodeExpression delegateExpression = new CodeSnippetExpression(
                "(transact, time, point) => " + cls3);
            
            return new CodeMethodInvokeExpression(dr, arrCDT, delegateExpression);
        }
    }
}
