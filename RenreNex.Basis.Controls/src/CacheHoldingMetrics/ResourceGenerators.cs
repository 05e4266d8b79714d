/*
 * Generates two block expressions that, for each transact, call the facility module with the
 * transact and the resource's Value, then pass the same transact on. One calls Release and the
 * other Return_; apart from that the construction is identical. It follows SeizeResourceGenerator,
 * except that the facility call is lifted with From before being combined.
 */
namespace CacheHoldingMetrics
{
    using System;
    using System.CodeDom;
    using Model;
    using CacheMetricExpressions;
    using Core;
    using ModelGraph;
    
    public class ReleaseResourceGenerator : CodeGenBase
    {
        public static CodeExpression GenerateRelease(SimulationCodeTypes types, IDivideOperator resource)
        {
            CodeExpression blocks = types.BlockModuleExpression();
            CodeExpression transactType = types.TransactTypeExpression();
            CodeTypeReferenceExpression facility = types.FacilityModuleExpression();
            CodeExpression transact = new CodeArgumentReferenceExpression("transact");
            // The resource is rendered and its Value property is read, so the rendered resource
            // must expose Value.
            CodeExpression amount = new CodePropertyReferenceExpression(resource.Render(types), "Value");
            CodeExpression release = new CodeMethodInvokeExpression(facility, "Release", transact, amount);
            CodeExpression proc = new CodeFieldReferenceExpression(types.ProcWorkflowExpression(), "proc");
            // From lifts the facility call into the proc type so that Combine can sequence it
            // before Return(transact), which makes the transact the result of the step.
            CodeExpression fromRelease = new CodeMethodInvokeExpression(types.ProcTypeExpression(), "From", release);
            CodeExpression returnTransact = new CodeMethodInvokeExpression(proc, "Return", transact);
            CodeExpression combined = new CodeMethodInvokeExpression(proc, "Combine", fromRelease, returnTransact);
            String transactTypeName = CodeGenerator.GenerateExpression(transactType);
            // The transact type is used for both type arguments because the block hands on the
            // transact it received. The lambda's first parameter is named transact to match the
            // argument references, and time and point are not used in the body.
            String methodName = "ArrCDelegateTimePoint<" + transactTypeName + ", " + transactTypeName + ">";
            CodeExpression lambda = new CodeSnippetExpression("(transact, time, point) => " + CodeGenerator.GenerateExpression(combined));
            return new CodeMethodInvokeExpression(blocks, methodName, lambda);
        }
    }
    
    public class ReturnResourceGenerator : CodeGenBase
    {
        /// <summary>
        /// Same construction as GenerateRelease, calling Return_ instead of Release.
        /// </summary>
        public static CodeExpression GenerateReturn(SimulationCodeTypes types, IDivideOperator resource)
        {
            CodeExpression blocks = types.BlockModuleExpression();
            CodeExpression transactType = types.TransactTypeExpression();
            CodeTypeReferenceExpression facility = types.FacilityModuleExpression();
            CodeExpression transact = new CodeArgumentReferenceExpression("transact");
            CodeExpression amount = new CodePropertyReferenceExpression(resource.Render(types), "Value");
            CodeExpression returnResource = new CodeMethodInvokeExpression(facility, "Return_", transact, amount);
            CodeExpression proc = new CodeFieldReferenceExpression(types.ProcWorkflowExpression(), "proc");
            CodeExpression fromReturn = new CodeMethodInvokeExpression(types.ProcTypeExpression(), "From", returnResource);
            CodeExpression returnTransact = new CodeMethodInvokeExpression(proc, "Return", transact);
            CodeExpression combined = new CodeMethodInvokeExpression(proc, "Combine", fromReturn, returnTransact);
            String transactTypeName = CodeGenerator.GenerateExpression(transactType);
            String methodName = "ArrCDelegateTimePoint<" + transactTypeName + ", " + transactTypeName + ">";
            CodeExpression lambda = new CodeSnippetExpression("(transact, time, point) => " + CodeGenerator.GenerateExpression(combined));
            return new CodeMethodInvokeExpression(blocks, methodName, lambda);
        }
    }
}
