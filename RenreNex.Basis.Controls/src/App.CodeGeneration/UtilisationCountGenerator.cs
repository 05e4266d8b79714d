/*
 * Generates CodeDom for a stored integer utilisation count that is kept as delay state. Each
 * static Add* method builds a fresh UtilisationCountValueProvider from the symbol and the model
 * expression and passes it, as the DelayValueSource, to one DelayStateCodeGen helper. The provider
 * declares the stored value as Int32 and starts it at 0. It builds each update as a call to the
 * facility module's UtilisationCount, made at the generated point argument. The read side returns
 * the same base delay value either converted to double or converted to boolean.
 */
using System.CodeDom;
using App.Generators;
using CacheMetricExpressions;
using CodeDomAdapters;
using ModelGraph;
using Model;

namespace App.CodeGeneration;

public class UtilisationCountGenerator : DelayStateCodeGen
{
    /// <summary>
    /// The `new` modifier hides the base GenerateDelayValue rather than overriding it. Only callers
    /// that name UtilisationCountGenerator get this double-converted form; a call made through
    /// DelayStateCodeGen still gets the unconverted base expression.
    /// </summary>
    public static new CodeExpression GenerateDelayValue(SimulationCodeTypes transformation, DataUnit symbol) =>
        ConvertHelper.ToDouble(CreateBaseExpression(transformation, symbol));

    /// <summary>
    /// Returns the base class's delay value for the symbol without conversion. GenerateDelayValue
    /// here and CreateWrappedExpression both wrap this result, so a change to it reaches both.
    /// </summary>
    public static CodeExpression CreateBaseExpression(SimulationCodeTypes transformation, DataUnit symbol) =>
        DelayStateCodeGen.GenerateDelayValue(transformation, symbol);

    /// <summary>
    /// Boolean view of the same stored value that GenerateDelayValue above converts to double.
    /// </summary>
    public static CodeExpression CreateWrappedExpression(SimulationCodeTypes transformation, DataUnit symbol) =>
        ConvertHelper.ToBoolean(CreateBaseExpression(transformation, symbol));

    /// <summary>
    /// Each Add* method creates its own provider, so the member and statement generators share no
    /// provider state. They differ only in which base helper receives the provider.
    /// </summary>
    public static void AddMembers(
        CodeTypeMemberCollection members,
        SimulationCodeTypes transformation,
        CodeGenOptions options,
        DataUnit symbol,
        Expression expression)
    {
        DelayStateCodeGen.AddDelayField(members, transformation, options, symbol, new UtilisationCountValueProvider(symbol, expression));
    }
    
    public static void AddStatements(
        CodeStatementCollection statements,
        SimulationCodeTypes transformation,
        CodeGenOptions options,
        DataUnit symbol,
        Expression expression)
    {
        DelayStateCodeGen.AddDelayStatement(statements, transformation, options, symbol, new UtilisationCountValueProvider(symbol, expression));
    }
    
    /// <summary>
    /// arrayIndex goes unchanged to AddDelayStatementAt; this method does no range check of its
    /// own.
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
            new UtilisationCountValueProvider(symbol, expression));
    }
    
    public static void AddStatementsBase(
        CodeStatementCollection statements,
        SimulationCodeTypes transformation,
        CodeGenOptions options,
        DataUnit symbol,
        Expression expression)
    {
        DelayStateCodeGen.AddDelayUnsupported(statements, transformation, options, symbol, new UtilisationCountValueProvider(symbol, expression));
    }

    public static void AddStatementsWrapped(
        CodeStatementCollection statements,
        SimulationCodeTypes transformation,
        CodeGenOptions options,
        DataUnit symbol,
        Expression expression)
    {
        DelayStateCodeGen.AddDelayUpdate(statements, transformation, options, symbol, new UtilisationCountValueProvider(symbol, expression));
    }
    
    /// <summary>
    /// Supplies the type, the initial value and the update expression for the stored count. The
    /// primary-constructor parameters are captured and read back only through the two private
    /// properties.
    /// </summary>
    public class UtilisationCountValueProvider(DataUnit symbol, Expression expression) : DelayStateCodeGen.DelayValueSource
    {
        private DataUnit VariableSymbol => symbol;
        private Expression VariableExpression => expression;
        
        public override CodeTypeReference CreateTypeReference(SimulationCodeTypes transformation) =>
            transformation.Int32Type();

        /// <summary>
        /// Starts at zero, as a literal that fits the Int32 type declared above.
        /// </summary>
        public override CodeExpression CreateInitialValue(SimulationCodeTypes transformation) =>
            new CodePrimitiveExpression(0);

        /// <summary>
        /// Builds &lt;facility
        /// module&gt;.UtilisationCount(&lt;facility&gt;.Value).Invoke.Invoke(point). The inner call
        /// yields an object whose Invoke member is in turn invoked with point.
        /// </summary>
        public override CodeExpression CreateUpdateValue(SimulationCodeTypes transformation)
        {
            // When the symbol's context has a layer, the facility expression is indexed by that
            // layer's parameters. Otherwise a plain expression is used, and args stays null and is
            // never read.
            IExpressionNode node = VariableSymbol.GetContext().GetLayer();
            CodeExpression[] args = node != null ? node.Parameters() : null;
            var me = transformation.FacilityModuleExpression();
            // The cast requires the created expression to be an IDivideOperator; any other type
            // throws InvalidCastException during generation rather than in the generated code.
            var source = node != null
                ? ((IDivideOperator)VariableExpression.CreateIndexedExpression(transformation, args)).Render(transformation)
                : ((IDivideOperator)VariableExpression.CreateExpression(transformation)).Render(transformation);
            var facilityExpr = new CodePropertyReferenceExpression(source, "Value");
            // Refers to point by name only, so the method the update is emitted into must declare
            // a parameter called point for the generated code to compile.
            var pointExpr = new CodeArgumentReferenceExpression("point");
            return new CodeMethodInvokeExpression(
                new CodePropertyReferenceExpression(new CodeMethodInvokeExpression(me, "UtilisationCount", facilityExpr), "Invoke"), "Invoke", pointExpr);
        }
    }
}
