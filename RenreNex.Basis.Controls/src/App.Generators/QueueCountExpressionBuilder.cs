/*
 * Builds the CodeDom call <facility module>.QueueCount(<rendered
 * symbol>.Value).Invoke.Invoke(point) for an already-resolved IDivideOperator.
 */
using System.CodeDom;
using CacheMetricExpressions;
using ModelGraph;
using Model;

namespace App.Generators;

public class QueueCountExpressionBuilder : CodeGenBase
{
    public static CodeExpression CreateExpression(SimulationCodeTypes transformation, IDivideOperator symbol)
    {
        var me = transformation.FacilityModuleExpression();
        var queueExpr = new CodePropertyReferenceExpression(symbol.Render(transformation), "Value");
        // A name-only reference; the method receiving this expression must declare a point
        // parameter for it to compile.
        var pointExpr = new CodeArgumentReferenceExpression("point");
        return new CodeMethodInvokeExpression(
            new CodePropertyReferenceExpression(new CodeMethodInvokeExpression(me, "QueueCount", queueExpr), "Invoke"), "Invoke", pointExpr);
    }
}
