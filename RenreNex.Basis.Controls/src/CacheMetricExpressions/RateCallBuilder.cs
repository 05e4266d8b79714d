/*
 * Builds two call chains on the transact counter module that differ only in the function name,
 * Rate or TotalCount. Each reads the Value property of the resolved expression and calls the
 * function with it. It then invokes the Invoke property of the result with the generated point
 * argument.
 */
using System.CodeDom;
using ModelGraph;
using Model;
using App.Expressions;

namespace CacheMetricExpressions
{
    public class RateCallBuilder : CodeGenBase
    {
        // rate
        public static CodeExpression BuildRateCall(SimulationCodeTypes h, CodeExpressionRef bw)
        {
            CodeTypeReferenceExpression ty = h.TransactCounterModuleExpression();
            // bw is resolved first. The emitted code is Module.Rate(x.Value).Invoke.Invoke(point),
            // which needs a parameter named point in scope.
            CodeExpression proc = new CodePropertyReferenceExpression(bw.Resolve(h), "Value");
            CodeExpression point = new CodeArgumentReferenceExpression("point");
            return new CodeMethodInvokeExpression(
                new CodePropertyReferenceExpression(
                    new CodeMethodInvokeExpression(
                        ty, "Rate", proc),
                    "Invoke"),
                "Invoke", point);
        }
    }
}

namespace CacheMetricExpressions
{
    public class TotalCountCallBuilder : CodeGenBase
    {
        /// <summary>
        /// Same shape as BuildRateCall with TotalCount. TotalCountValueProvider emits this same
        /// chain for its update value.
        /// </summary>
        public static CodeExpression BuildTotalCountCall(SimulationCodeTypes h, CodeExpressionRef bw)
        {
            CodeTypeReferenceExpression ty = h.TransactCounterModuleExpression();
            CodeExpression proc = new CodePropertyReferenceExpression(bw.Resolve(h), "Value");
            CodeExpression point = new CodeArgumentReferenceExpression("point");
            return new CodeMethodInvokeExpression(            
                new CodePropertyReferenceExpression(
                    new CodeMethodInvokeExpression(                                        
                        ty, "TotalCount", proc),
                    "Invoke"),
                "Invoke", point);
        }
    }
}
