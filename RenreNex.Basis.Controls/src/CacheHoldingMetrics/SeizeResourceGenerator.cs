/*
 * Generates a block expression that, for each transact, seizes the facility for the resource's
 * Value and then passes the same transact on, through a lambda spliced into a generic
 * ArrCDelegateTimePoint call.
 */
namespace CacheHoldingMetrics
{
    using System;
    using System.CodeDom;
    using Model;
    using CacheMetricExpressions;
    using Core;
    using ModelGraph;
    
    public class SeizeResourceGenerator : CodeGenBase
    {
        public static CodeExpression GenerateSeize(SimulationCodeTypes types, IDivideOperator resource)
        {
            CodeExpression blocks = types.BlockModuleExpression();
            CodeExpression transactType = types.TransactTypeExpression();
            CodeTypeReferenceExpression facility = types.FacilityModuleExpression();
            CodeExpression transact = new CodeArgumentReferenceExpression("transact");
            CodeExpression amount = new CodePropertyReferenceExpression(resource.Render(types), "Value");
            CodeExpression seize = new CodeMethodInvokeExpression(facility, "Seize", transact, amount);
            CodeExpression proc = new CodeFieldReferenceExpression(types.ProcWorkflowExpression(), "proc");
            CodeExpression returnTransact = new CodeMethodInvokeExpression(proc, "Return", transact);
            // The Seize call goes to Combine directly, while the release and return generators
            // first lift their facility call with From. Combine sequences it before
            // Return(transact).
            CodeExpression combined = new CodeMethodInvokeExpression(proc, "Combine", seize, returnTransact);
            String transactTypeName = CodeGenerator.GenerateExpression(transactType);
            // The transact type is used for both type arguments because the step outputs the
            // transact it received. The snippet's parameter name transact must match the argument
            // references.
            String methodName = "ArrCDelegateTimePoint<" + transactTypeName + ", " + transactTypeName + ">";
            CodeExpression lambda = new CodeSnippetExpression("(transact, time, point) => " + CodeGenerator.GenerateExpression(combined));
            return new CodeMethodInvokeExpression(blocks, methodName, lambda);
        }
    }
}
