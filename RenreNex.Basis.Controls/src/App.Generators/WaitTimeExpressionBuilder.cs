/*
 * Wraps a rendered operand in a CodeDOM call to WaitTime on the facility module expression and
 * evaluates the result at point.
 */
using System.CodeDom;
using CacheMetricExpressions;
using ModelGraph;
using Model;

namespace App.Generators;

/// <summary>
/// Builds me.WaitTime(facility.Value).Invoke.Invoke(point). The enclosing generated method must
/// declare a parameter named point.
/// </summary>
public class WaitTimeExpressionBuilder : CodeGenBase
{
    public static CodeExpression CreateExpression(SimulationCodeTypes transformation, IDivideOperator symbol)
    {
        var me = transformation.FacilityModuleExpression();
        var facilityExpr = new CodePropertyReferenceExpression(symbol.Render(transformation), "Value");
        var pointExpr = new CodeArgumentReferenceExpression("point");
        // The method name is a plain string, so a mismatch with the facility module type shows up
        // only when the generated code is compiled.
        return new CodeMethodInvokeExpression(
            new CodePropertyReferenceExpression(new CodeMethodInvokeExpression(me, "WaitTime", facilityExpr), "Invoke"), "Invoke", pointExpr);
    }
}
