/*
 * Creates a CodeDOM expression that calls UtilisationCountStats on the facility module expression
 * for a rendered facility operand, evaluated at point.
 */
using System.CodeDom;
using CacheMetricExpressions;
using ModelGraph;
using Model;

namespace App.Generators;

/// <summary>
/// Builds me.UtilisationCountStats(facility.Value).Invoke.Invoke(point).
/// UtilisationCountStatsValueProvider emits the same shape, so change both together.
/// </summary>
public class UtilisationCountStatsExpressionBuilder : CodeGenBase
{
    /// <summary>
    /// Unlike UtilisationCountStatsValueProvider, this builder takes an already resolved
    /// IDivideOperator, so it does no context lookup or indexing of its own.
    /// </summary>
    public static CodeExpression CreateExpression(SimulationCodeTypes transformation, IDivideOperator symbol)
    {
        var me = transformation.FacilityModuleExpression();
        var facilityExpr = new CodePropertyReferenceExpression(symbol.Render(transformation), "Value");
        var pointExpr = new CodeArgumentReferenceExpression("point");
        return new CodeMethodInvokeExpression(
            new CodePropertyReferenceExpression(new CodeMethodInvokeExpression(me, "UtilisationCountStats", facilityExpr), "Invoke"), "Invoke", pointExpr);
    }
}
