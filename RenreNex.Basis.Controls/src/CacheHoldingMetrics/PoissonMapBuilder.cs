/*
 * Emits a call to RandomPoissonMap on the stream extra module, passing the operator's Render5
 * output as its only argument.
 */
using System.CodeDom;

using CacheMetricExpressions;
using ModelGraph;
using Model;

namespace CacheHoldingMetrics
{
    public class PoissonMapBuilder : CodeGenBase
    {
        public static CodeExpression CreateRandomPoissonMapExpression(
            SimulationCodeTypes types,
            IRoundOperator expr)
        {
            var result =
                new CodeMethodInvokeExpression(
                    types.StreamExtraModuleExpression(),
                    "RandomPoissonMap",
                    expr.Render5(types));
            return result;
        }
    }
}
