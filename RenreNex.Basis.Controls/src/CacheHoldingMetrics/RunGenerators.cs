/*
 * Two generators that read RunCount and RunIndex from an argument named run0 in the generated
 * code.
 */
namespace CacheHoldingMetrics
{
    using System.CodeDom;
    using Model;
    using CacheMetricExpressions;
    using Core;
    using ModelGraph;
    
    public class RunCountGenerator : CodeGenBase
    {
        /// <summary>
        /// The unit is not used. The expression is valid only where a parameter named run0 is in
        /// scope.
        /// </summary>
        public static CodeExpression GenerateRunCount(DataUnit unit)
        {
            return new CodePropertyReferenceExpression(new CodeArgumentReferenceExpression("run0"), "RunCount");
        }
    }
    
    public class RunIndexGenerator : CodeGenBase
    {
        public static CodeExpression GenerateRunIndex(DataUnit unit)
        {
            return new CodePropertyReferenceExpression(new CodeArgumentReferenceExpression("run0"), "RunIndex");
        }
    }
}
