/*
 * Builds the CodeDom call <facility module>.IsInterrupted(<rendered
 * symbol>.Value).Invoke.Invoke(point) from an already-resolved IDivideOperator.
 */
using System.CodeDom;
using CacheMetricExpressions;
using ModelGraph;
using Model;

namespace App.Generators;

public class IsInterruptedExpressionBuilder : CodeGenBase
{
    public static CodeExpression CreateExpression(SimulationCodeTypes transformation, IDivideOperator symbol)
    {
        var me = transformation.FacilityModuleExpression();
        var processExpr = new CodePropertyReferenceExpression(symbol.Render(transformation), "Value");
        // Emitted by name only, so the generated code compiles only inside a method that declares
        // a parameter named point.
        var pointExpr = new CodeArgumentReferenceExpression("point");
        return new CodeMethodInvokeExpression(
            new CodePropertyReferenceExpression(new CodeMethodInvokeExpression(me, "IsInterrupted", processExpr), "Invoke"), "Invoke", pointExpr);
    }
}
