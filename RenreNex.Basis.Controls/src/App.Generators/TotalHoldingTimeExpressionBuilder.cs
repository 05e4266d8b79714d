/*
 * Produces one CodeDOM expression tree that calls TotalHoldingTime on the facility module
 * expression, then invokes the result's Invoke member with the point argument.
 */
using System.CodeDom;
using CacheMetricExpressions;
using ModelGraph;
using Model;

namespace App.Generators;

/// <summary>
/// Builds me.TotalHoldingTime(queue.Value).Invoke.Invoke(point). The surrounding generated method
/// needs a parameter named point.
/// </summary>
public class TotalHoldingTimeExpressionBuilder : CodeGenBase
{
    public static CodeExpression CreateExpression(SimulationCodeTypes transformation, IDivideOperator symbol)
    {
        var me = transformation.FacilityModuleExpression();
        var queueExpr = new CodePropertyReferenceExpression(symbol.Render(transformation), "Value");
        var pointExpr = new CodeArgumentReferenceExpression("point");
        // Nesting runs inside out: the TotalHoldingTime call, then its Invoke property, then a
        // call to Invoke on that property with point.
        return new CodeMethodInvokeExpression(
            new CodePropertyReferenceExpression(new CodeMethodInvokeExpression(me, "TotalHoldingTime", queueExpr), "Invoke"), "Invoke", pointExpr);
    }
}
