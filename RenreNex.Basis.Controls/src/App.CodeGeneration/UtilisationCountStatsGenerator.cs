/*
 * Generates CodeDom for a timing-statistics record of a facility's utilisation count that is held
 * as delay state. Each static Add* method wraps the symbol and expression in a new
 * UtilisationCountStatsValueProvider and hands it to one DelayStateCodeGen helper. The provider
 * types the stored value with the integer timing-stats type and seeds it from the timing-stats
 * module's EmptyInt32s. Each update is a call to the facility module's UtilisationCountStats, made
 * at the generated point argument.
 */
using System.CodeDom;
using App.Generators;
using CacheMetricExpressions;
using CodeDomAdapters;
using ModelGraph;

namespace App.CodeGeneration;

public class UtilisationCountStatsGenerator : DelayStateCodeGen
{
    /// <summary>
    /// Unlike UtilisationCountGenerator, no conversion is applied here, and the base value is
    /// returned as it is. The `new` modifier only affects callers that name this type.
    /// </summary>
    public static new CodeExpression GenerateDelayValue(SimulationCodeTypes transformation, DataUnit symbol) =>
        DelayStateCodeGen.GenerateDelayValue(transformation, symbol);

    /// <summary>
    /// Every Add* method builds a separate provider, so repeated calls share no state; only the
    /// chosen base helper differs.
    /// </summary>
    public static void AddMembers(
        CodeTypeMemberCollection members,
        SimulationCodeTypes transformation,
        CodeGenOptions options,
        DataUnit symbol,
        Expression expression)
    {
        DelayStateCodeGen.AddDelayField(members, transformation, options, symbol, new UtilisationCountStatsValueProvider(symbol, expression));
    }
    
    public static void AddStatements(
        CodeStatementCollection statements,
        SimulationCodeTypes transformation,
        CodeGenOptions options,
        DataUnit symbol,
        Expression expression)
    {
        DelayStateCodeGen.AddDelayStatement(statements, transformation, options, symbol, new UtilisationCountStatsValueProvider(symbol, expression));
    }
    
    /// <summary>
    /// arrayIndex is forwarded without any check here.
    /// </summary>
    public static void AddStatementsAtIndex(
        CodeStatementCollection statements,
        SimulationCodeTypes transformation,
        CodeGenOptions options,
        int arrayIndex,
        DataUnit symbol,
        Expression expression)
    {
        DelayStateCodeGen.AddDelayStatementAt(statements, transformation, options, arrayIndex, symbol,
            new UtilisationCountStatsValueProvider(symbol, expression));
    }
    
    public static void AddStatementsBase(
        CodeStatementCollection statements,
        SimulationCodeTypes transformation,
        CodeGenOptions options,
        DataUnit symbol,
        Expression expression)
    {
        DelayStateCodeGen.AddDelayUnsupported(statements, transformation, options, symbol, new UtilisationCountStatsValueProvider(symbol, expression));
    }

    public static void AddStatementsWrapped(
        CodeStatementCollection statements,
        SimulationCodeTypes transformation,
        CodeGenOptions options,
        DataUnit symbol,
        Expression expression)
    {
        DelayStateCodeGen.AddDelayUpdate(statements, transformation, options, symbol, new UtilisationCountStatsValueProvider(symbol, expression));
    }
    
    /// <summary>
    /// Same update shape as UtilisationCountValueProvider; it differs only in the stored type, the
    /// initial value and the facility-module method called.
    /// </summary>
    public class UtilisationCountStatsValueProvider(DataUnit symbol, Expression expression) : DelayStateCodeGen.DelayValueSource
    {
        private DataUnit VariableSymbol => symbol;
        private Expression VariableExpression => expression;
        
        public override CodeTypeReference CreateTypeReference(SimulationCodeTypes transformation) =>
            transformation.IntTimingStatsType();

        /// <summary>
        /// The start value is a property read from the timing-stats module, not a literal. It must
        /// match the type returned by IntTimingStatsType.
        /// </summary>
        public override CodeExpression CreateInitialValue(SimulationCodeTypes transformation) =>
            new CodePropertyReferenceExpression(transformation.TimingStatsModuleExpression(), "EmptyInt32s");

        public override CodeExpression CreateUpdateValue(SimulationCodeTypes transformation)
        {
            // A layered context gives an expression indexed by the layer's parameters, while no
            // layer gives the plain expression. args is null only in the branch that does not use
            // it.
            IExpressionNode node = VariableSymbol.GetContext().GetLayer();
            CodeExpression[] args = node != null ? node.Parameters() : null;
            var me = transformation.FacilityModuleExpression();
            // Throws InvalidCastException during generation if the created expression is not an
            // IDivideOperator.
            var source = node != null
                ? ((IDivideOperator)VariableExpression.CreateIndexedExpression(transformation, args)).Render(transformation)
                : ((IDivideOperator)VariableExpression.CreateExpression(transformation)).Render(transformation);
            var facilityExpr = new CodePropertyReferenceExpression(source, "Value");
            // Named reference only; the generated enclosing method needs a parameter called point.
            var pointExpr = new CodeArgumentReferenceExpression("point");
            return new CodeMethodInvokeExpression(
                new CodePropertyReferenceExpression(new CodeMethodInvokeExpression(me, "UtilisationCountStats", facilityExpr), "Invoke"), "Invoke", pointExpr);
        }
    }
}
