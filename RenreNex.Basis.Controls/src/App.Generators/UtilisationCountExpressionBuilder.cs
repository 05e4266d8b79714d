/*
 * Builds <facility module>.UtilisationCount(<rendered symbol>.Value).Invoke.Invoke(point) as
 * CodeDom.
 */
using System.CodeDom;
using CacheMetricExpressions;
using ModelGraph;
using Model;

namespace App.Generators;

public class UtilisationCountExpressionBuilder : CodeGenBase
{
    /// <summary>
    /// Emits the same call that UtilisationCountGenerator uses as its update value, but it starts
    /// from a symbol that is already an IDivideOperator and does no layer indexing.
    /// </summary>
    public static CodeExpression CreateExpression(SimulationCodeTypes transformation, IDivideOperator symbol)
    {
        var me = transformation.FacilityModuleExpression();
        var facilityExpr = new CodePropertyReferenceExpression(symbol.Render(transformation), "Value");
        var pointExpr = new CodeArgumentReferenceExpression("point");
        return new CodeMethodInvokeExpression(
            new CodePropertyReferenceExpression(new CodeMethodInvokeExpression(me, "UtilisationCount", facilityExpr), "Invoke"), "Invoke", pointExpr);
    }
}
