/*
 * Builds a time-point delegate whose body runs an Unlink on the link chain module and then returns
 * the incoming transact through the proc workflow's Combine and Return. The Unlink call receives
 * bw's rendering and the Value of o's rendering, and the proc type's From wraps it before
 * combining. Generic arguments are printed to text and spliced into method names. The lambda body
 * is printed with Core.CodeGenerator and placed in a snippet, since CodeDom has no lambda node.
 */
using System.CodeDom;
using Core;
using ModelGraph;
using Model;

namespace CacheMetricExpressions
{
    public class UnlinkBuilder : CodeGenBase
    {
        public static CodeExpression BuildUnlink(
            SimulationCodeTypes h, ILogOperator o, ISubtractOperator bw)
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
            
            // The Unlink type argument is the printed FSharpMap of string and object type, not the
            // transaction type.
            string generic = "Unlink<" + cls1 + ">";

            CodeExpression expr0 = new CodeArgumentReferenceExpression("transact");
            
            CodeExpression fv0 = bw.Render(h);

            CodeExpression fv1 = new CodePropertyReferenceExpression(
                o.Render(h),
                "Value");

            CodeExpression apply = new CodeMethodInvokeExpression(
                anned, generic,
                fv0, fv1);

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

            // Combine takes the From-wrapped unlink first and Return(transact) second. transact is
            // the first parameter of the snippet lambda, so the names must stay in step.
            CodeExpression result1 = new CodeMethodInvokeExpression(
                expr1,
                "Combine",
                catched0,
                result0);

            // Both type arguments are the transaction type, matching a body that ends in Return of
            // the transact it was given.
            string arrCDT = "ArrCDelegateTimePoint<" + cls0 + ", " + cls0 + ">";

            string cls3 = global::Core.CodeGenerator.GenerateExpression(result1);
            
            CodeExpression delegateExpression = new CodeSnippetExpression(
                "(transact, time, point) => " + cls3);
            
            return new CodeMethodInvokeExpression(dr, arrCDT, delegateExpression);
        }
    }
}
