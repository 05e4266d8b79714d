/*
 * Generates a delegate expression for a block that calls the storage module's Leave and then
 * passes the transact on. The lambda lifts Leave, with the count rendered through RenderNegated
 * and the storage value, into a proc with From. It then combines that with returning the transact
 * unchanged. Input and output are both the transact type. The body is built in CodeDom and spliced
 * into the snippet lambda as text.
 */
using System.CodeDom;
using CacheMetricExpressions;
using Core;
using ModelGraph;
using Model;

namespace CacheHoldingMetrics
{
    public class LeaveDelegateBuilder : CodeGenBase
    {
        public static CodeExpression BuildLeaveDelegate(SimulationCodeTypes types, ValueWrapper storage, IRoundOperator count)
        {
            CodeExpression blockModule = types.BlockModuleExpression();
            CodeExpression transactType = types.TransactTypeExpression();
            CodeTypeReferenceExpression storageModule = types.StorageModuleExpression();
            CodeExpression transact = new CodeArgumentReferenceExpression("transact");
            CodeExpression storageValue = new CodePropertyReferenceExpression(storage.Render(types), "Value");
            CodeExpression leave = new CodeMethodInvokeExpression(storageModule, "Leave", count.RenderNegated(types), storageValue);
            CodeExpression proc = new CodeFieldReferenceExpression(types.ProcWorkflowExpression(), "proc");
            CodeExpression fromLeave = new CodeMethodInvokeExpression(types.ProcTypeExpression(), "From", leave);
            CodeExpression returnTransact = new CodeMethodInvokeExpression(proc, "Return", transact);
            // Combine puts the Leave step first, so it runs before the transact is returned.
            CodeExpression body = new CodeMethodInvokeExpression(proc, "Combine", fromLeave, returnTransact);

            string transactTypeName = CodeGenerator.GenerateExpression(transactType);
            string delegateMethod = "ArrCDelegateTimePoint<" + transactTypeName + ", " + transactTypeName + ">";
            CodeExpression lambda = new CodeSnippetExpression("(transact, time, point) => " + CodeGenerator.GenerateExpression(body));
            return new CodeMethodInvokeExpression(blockModule, delegateMethod, lambda);
        }
    }
}
