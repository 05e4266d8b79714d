/*
 * Turns a rendered operand into a CodeDOM expression tree that calls QueueCountStats on the
 * facility module expression and invokes the result's Invoke member with point.
 */
using System.CodeDom;
using CacheMetricExpressions;
using ModelGraph;
using Model;

namespace App.Generators;

/// <summary>
/// Builds me.QueueCountStats(queue.Value).Invoke.Invoke(point). The generated code must supply
/// point as a method parameter.
/// </summary>
public class QueueCountStatsExpressionBuilder : CodeGenBase
{
    public static CodeExpression CreateExpression(SimulationCodeTypes transformation, IDivideOperator symbol)
    {
        var me = transformation.FacilityModuleExpression();
        // Only the operand's Value property is passed, so the rendered expression must expose
        // Value in the generated code.
        var queueExpr = new CodePropertyReferenceExpression(symbol.Render(transformation), "Value");
        var pointExpr = new CodeArgumentReferenceExpression("point");
        return new CodeMethodInvokeExpression(
            new CodePropertyReferenceExpression(new CodeMethodInvokeExpression(me, "QueueCountStats", queueExpr), "Invoke"), "Invoke", pointExpr);
    }
}
