/*
 * Builds the CodeDom call <facility module>.TotalWaitTime(<rendered
 * symbol>.Value).Invoke.Invoke(point) from an already-resolved IDivideOperator.
 */
using System.CodeDom;
using CacheMetricExpressions;
using ModelGraph;
using Model;

namespace App.Generators;

public class TotalWaitTimeExpressionBuilder : CodeGenBase
{
    public static CodeExpression CreateExpression(SimulationCodeTypes transformation, IDivideOperator symbol)
    {
        var me = transformation.FacilityModuleExpression();
        var queueExpr = new CodePropertyReferenceExpression(symbol.Render(transformation), "Value");
        // Resolved by name only, so the enclosing generated method must have a parameter called
        // point.
        var pointExpr = new CodeArgumentReferenceExpression("point");
        return new CodeMethodInvokeExpression(
            new CodePropertyReferenceExpression(new CodeMethodInvokeExpression(me, "TotalWaitTime", queueExpr), "Invoke"), "Invoke", pointExpr);
    }
}
